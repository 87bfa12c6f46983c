-- Stand-in for SQL Server (not the real server): the catalog views that the tool reads, as plain
-- tables with only the columns that are read and SQL Server's column types.
CREATE TABLE INFORMATION_SCHEMA_TABLES (TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), TABLE_TYPE varchar(10));
CREATE TABLE INFORMATION_SCHEMA_COLUMNS (TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), COLUMN_NAME nvarchar(128), ORDINAL_POSITION int,
  COLUMN_DEFAULT nvarchar(4000), IS_NULLABLE varchar(3), DATA_TYPE nvarchar(128), CHARACTER_MAXIMUM_LENGTH int,
  NUMERIC_PRECISION tinyint, NUMERIC_PRECISION_RADIX smallint, NUMERIC_SCALE int);
CREATE TABLE INFORMATION_SCHEMA_TABLE_CONSTRAINTS (CONSTRAINT_SCHEMA nvarchar(128), CONSTRAINT_NAME nvarchar(128), TABLE_SCHEMA nvarchar(128),
  TABLE_NAME nvarchar(128), CONSTRAINT_TYPE varchar(11));
CREATE TABLE INFORMATION_SCHEMA_CHECK_CONSTRAINTS (CONSTRAINT_SCHEMA nvarchar(128), CONSTRAINT_NAME nvarchar(128), CHECK_CLAUSE nvarchar(4000));
CREATE TABLE INFORMATION_SCHEMA_KEY_COLUMN_USAGE (CONSTRAINT_NAME nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128),
  COLUMN_NAME nvarchar(128), ORDINAL_POSITION int);
CREATE TABLE INFORMATION_SCHEMA_REFERENTIAL_CONSTRAINTS (CONSTRAINT_SCHEMA nvarchar(128), CONSTRAINT_NAME nvarchar(128),
  UNIQUE_CONSTRAINT_SCHEMA nvarchar(128), UNIQUE_CONSTRAINT_NAME nvarchar(128), MATCH_OPTION varchar(7), UPDATE_RULE varchar(11), DELETE_RULE varchar(11));
CREATE TABLE sys_schemas (schema_id int, name sysname);
CREATE TABLE sys_objects (object_id int, name sysname, schema_id int, parent_object_id int, type char(2), type_desc nvarchar(60), is_ms_shipped bit);
CREATE TABLE sys_columns (object_id int, column_id int, name sysname, is_identity bit, default_object_id int);
CREATE TABLE sys_identity_columns (object_id int, column_id int, seed_value int, increment_value int);
CREATE TABLE sys_indexes (object_id int, index_id int, name sysname, type_desc nvarchar(60), is_unique bit, is_primary_key bit, filter_definition nvarchar(4000));
CREATE TABLE sys_index_columns (object_id int, index_id int, index_column_id int, column_id int, is_included_column bit, is_descending_key bit);
CREATE TABLE sys_sql_modules (object_id int, definition nvarchar(4000));
CREATE TABLE sys_sql_expression_dependencies (referencing_id int, referenced_id int, referenced_minor_id int, referenced_entity_name sysname);
CREATE TABLE sys_stats (object_id int, name sysname, stats_id int, auto_created bit, user_created bit, no_recompute bit);
CREATE TABLE sys_stats_columns (object_id int, stats_id int, column_id int);
