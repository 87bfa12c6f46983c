-- Stand-in for SQL Server (not the real server): the sample database of the examples. Two tables
-- with identity, default, primary key, foreign key, index, check constraint and trigger, a view, a
-- function, a procedure and statistics, described in the catalog tables, and a few rows.
CREATE TABLE Customer (Id int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL, Created datetime NULL, Rating int NULL);
CREATE TABLE Orders (Id int NOT NULL PRIMARY KEY, CustomerId int NOT NULL, Amount decimal(10,2) NOT NULL);
INSERT INTO Customer VALUES (1, 'Anna', '2026-01-05 10:00:00', 5), (2, 'Bernd', NULL, 3);
INSERT INTO Orders VALUES (1, 1, 12.5), (2, 1, 7.25), (3, 2, 100);

INSERT INTO INFORMATION_SCHEMA_TABLES VALUES ('sample', 'dbo', 'Customer', 'BASE TABLE'), ('sample', 'dbo', 'Orders', 'BASE TABLE'),
  ('sample', 'dbo', 'V_CustomerOrders', 'VIEW');
INSERT INTO INFORMATION_SCHEMA_COLUMNS VALUES
  ('dbo', 'Customer', 'Id', 1, NULL, 'NO', 'int', NULL, 10, 10, 0),
  ('dbo', 'Customer', 'Name', 2, NULL, 'NO', 'nvarchar', 50, NULL, NULL, NULL),
  ('dbo', 'Customer', 'Created', 3, '(getdate())', 'YES', 'datetime', NULL, NULL, NULL, NULL),
  ('dbo', 'Customer', 'Rating', 4, NULL, 'YES', 'int', NULL, 10, 10, 0),
  ('dbo', 'Orders', 'Id', 1, NULL, 'NO', 'int', NULL, 10, 10, 0),
  ('dbo', 'Orders', 'CustomerId', 2, NULL, 'NO', 'int', NULL, 10, 10, 0),
  ('dbo', 'Orders', 'Amount', 3, NULL, 'NO', 'decimal', NULL, 10, 10, 2);
INSERT INTO INFORMATION_SCHEMA_TABLE_CONSTRAINTS VALUES
  ('dbo', 'PK_Customer', 'dbo', 'Customer', 'PRIMARY KEY'),
  ('dbo', 'CK_Customer_Rating', 'dbo', 'Customer', 'CHECK'),
  ('dbo', 'PK_Orders', 'dbo', 'Orders', 'PRIMARY KEY'),
  ('dbo', 'FK_Orders_Customer', 'dbo', 'Orders', 'FOREIGN KEY');
INSERT INTO INFORMATION_SCHEMA_CHECK_CONSTRAINTS VALUES ('dbo', 'CK_Customer_Rating', '([Rating]>=(0))');
INSERT INTO INFORMATION_SCHEMA_KEY_COLUMN_USAGE VALUES
  ('PK_Customer', 'dbo', 'Customer', 'Id', 1), ('PK_Orders', 'dbo', 'Orders', 'Id', 1), ('FK_Orders_Customer', 'dbo', 'Orders', 'CustomerId', 1);
INSERT INTO INFORMATION_SCHEMA_REFERENTIAL_CONSTRAINTS VALUES ('dbo', 'FK_Orders_Customer', 'dbo', 'PK_Customer', 'SIMPLE', 'NO ACTION', 'CASCADE');

INSERT INTO sys_schemas VALUES (1, 'dbo');
INSERT INTO sys_objects VALUES
  (101, 'Customer', 1, 0, 'U', 'USER_TABLE', 0),
  (102, 'Orders', 1, 0, 'U', 'USER_TABLE', 0),
  (103, 'PK_Customer', 1, 101, 'PK', 'PRIMARY_KEY_CONSTRAINT', 0),
  (104, 'PK_Orders', 1, 102, 'PK', 'PRIMARY_KEY_CONSTRAINT', 0),
  (105, 'DF_Customer_Created', 1, 101, 'D', 'DEFAULT_CONSTRAINT', 0),
  (106, 'CK_Customer_Rating', 1, 101, 'C', 'CHECK_CONSTRAINT', 0),
  (107, 'FK_Orders_Customer', 1, 102, 'F', 'FOREIGN_KEY_CONSTRAINT', 0),
  (108, 'TR_Orders_Insert', 1, 102, 'TR', 'SQL_TRIGGER', 0),
  (109, 'V_CustomerOrders', 1, 0, 'V', 'VIEW', 0),
  (110, 'GetCustomer', 1, 0, 'P', 'SQL_STORED_PROCEDURE', 0),
  (111, 'CustomerTotal', 1, 0, 'FN', 'SQL_SCALAR_FUNCTION', 0);
INSERT INTO sys_columns VALUES
  (101, 1, 'Id', 1, 0), (101, 2, 'Name', 0, 0), (101, 3, 'Created', 0, 105), (101, 4, 'Rating', 0, 0),
  (102, 1, 'Id', 1, 0), (102, 2, 'CustomerId', 0, 0), (102, 3, 'Amount', 0, 0);
INSERT INTO sys_identity_columns VALUES (101, 1, 1, 1), (102, 1, 1, 1);
INSERT INTO sys_indexes VALUES
  (101, 1, 'PK_Customer', 'CLUSTERED', 1, 1, NULL), (101, 2, 'IX_Customer_Name', 'NONCLUSTERED', 0, 0, NULL),
  (102, 1, 'PK_Orders', 'CLUSTERED', 1, 1, NULL), (102, 2, 'IX_Orders_CustomerId', 'NONCLUSTERED', 0, 0, NULL);
INSERT INTO sys_index_columns VALUES (101, 1, 1, 1, 0, 0), (101, 2, 1, 2, 0, 0), (102, 1, 1, 1, 0, 0), (102, 2, 1, 2, 0, 0);
INSERT INTO sys_sql_modules VALUES
  (108, 'CREATE TRIGGER [dbo].[TR_Orders_Insert] ON [dbo].[Orders] AFTER INSERT AS
BEGIN
  SET NOCOUNT ON;
END'),
  (109, 'CREATE VIEW [dbo].[V_CustomerOrders] AS
SELECT c.Name, o.Amount FROM dbo.Customer c INNER JOIN dbo.Orders o ON o.CustomerId = c.Id'),
  (110, 'CREATE PROCEDURE [dbo].[GetCustomer] @Id int AS
SELECT Id, Name, dbo.CustomerTotal(Id) AS Total FROM dbo.Customer WHERE Id = @Id'),
  (111, 'CREATE FUNCTION [dbo].[CustomerTotal](@CustomerId int) RETURNS decimal(12,2) AS
BEGIN
  RETURN (SELECT SUM(Amount) FROM dbo.Orders WHERE CustomerId = @CustomerId)
END');
INSERT INTO sys_sql_expression_dependencies VALUES
  (106, 101, 4, 'Customer'), (109, 101, 0, 'Customer'), (109, 102, 0, 'Orders'),
  (110, 101, 0, 'Customer'), (110, 111, 0, 'CustomerTotal'), (111, 102, 0, 'Orders');
INSERT INTO sys_stats VALUES
  (101, 'PK_Customer', 1, 0, 0, 0), (101, 'IX_Customer_Name', 2, 0, 0, 0), (101, 'ST_Customer_Rating', 3, 0, 1, 0),
  (102, 'PK_Orders', 1, 0, 0, 0), (102, 'IX_Orders_CustomerId', 2, 0, 0, 0);
INSERT INTO sys_stats_columns VALUES (101, 1, 1), (101, 2, 2), (101, 3, 4), (102, 1, 1), (102, 2, 2);
