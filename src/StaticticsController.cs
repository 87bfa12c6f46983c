/*
 * Runs SQL Server's statistics maintenance procedures against a database and reads the existing
 * statistics of a table. UpdateStatistics opens a connector without a transaction and runs
 * sp_createstats, then sp_updatestats. Before each command it raises the Action event, so a
 * listener can report progress or cancel. GetStatistics queries the sys catalog views and turns
 * each row into a Statistics object through StatisticsFactory.
 */
using System;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    public class StaticticsController
    {

        public delegate void RdbmsActionEventHandler(StaticticsController sender, RdbmsActionEventArgs e);


        /// <summary>
        /// Wird vor der Ausführung jedes Schritts aufgerufen
        /// </summary>
        public event RdbmsActionEventHandler Action;

        /// <summary>
        /// Returns true whenever it finishes without an exception, even when a listener cancelled.
        /// A failing command throws out of the method after the connector has been disposed by the
        /// using block.
        /// </summary>
        public bool UpdateStatistics(string connectionString)
        {
            using (DbConnector dbconn = new DbConnector(new DataConnection(connectionString), TransactionLevel.NoTransaction))
            {

                // The first command creates missing statistics and the second updates them. They
                // run in this order, one per loop step.
                string[] sqlList = {
                  "exec sp_createstats", // Fehlende anlegen
                  "exec sp_updatestats",  // aktualisieren
                  };

                for (int i = 0; i < sqlList.Length; i++)
                {
                    using (SqlCursor cursor = dbconn.CreateCursor(sqlList[i]))
                    {
                        // The event is raised only when a handler is attached. StepPosition is
                        // zero-based, so the two steps report 0 of 2 and 1 of 2.
                        if (Action != null)
                        {
                            RdbmsActionEventArgs ev = new RdbmsActionEventArgs();
                            ev.Action = ActionMode.Execute;
                            ev.Comments = cursor.CommandText + " - wird ausgeführt ...";
                            ev.Script = cursor.CommandText;
                            ev.StepPosition = i;
                            ev.StepCount = sqlList.Length;
                            ev.Connection = dbconn;

                            Action(this, ev);
                            // Cancelling stops before the current command runs, so that command
                            // and every later one are skipped.
                            if (ev.Cancel)
                            {
                                break;
                            }
                        }

                        // Nun erst wird das Script ausgeführt
                        cursor.CommandTimeout = 720;
                        cursor.ExecuteNonQuery();

                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Holt die Statistik-Informationen
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static StatisticsList GetStatistics(DbConnector conn, string tableName, string columnName = null)
        {
            StatisticsList list = new StatisticsList();
            // Joins each statistics object to its columns and owning table, limited to object_id
            // above 100. A statistic over several columns yields one row per column. COMBINED_NAME
            // has the form [table].[statistic].
            string sql = @"
SELECT '[' + t.name + '].[' + s.name + ']' AS COMBINED_NAME, t.name AS TABLE_NAME, c.name AS COLUMN_NAME, s.*
  FROM sys.stats s
 INNER JOIN sys.stats_columns sc ON sc.stats_id = s.stats_id AND sc.object_id = s.object_id
 INNER JOIN sys.columns c ON c.column_id = sc.column_id AND c.object_id = sc.object_id
 INNER JOIN sys.objects t ON t.object_id = c.object_id and t.object_id > 100
 WHERE t.name = @table and (c.name = @column OR @column is NULL)
 ORDER BY t.name, c.name, s.name
";


            using (SqlCursor cursor = conn.CreateCursor(sql))
            {
                cursor.AddWithValue("@table", tableName);
                // A null or empty column name binds @column to DBNull. The "@column is NULL"
                // branch then matches every column of the table.
                if (String.IsNullOrEmpty(columnName))
                    cursor.AddWithValue("@column", DBNull.Value);
                else
                    cursor.AddWithValue("@column", columnName);

                StatisticsFactory factory = new StatisticsFactory(null);
                SchemaContents contents = new SchemaContents();

                SqlRowReader reader = new SqlRowReader(cursor);
                contents.Add(tableName, reader);
                foreach (SqlRow row in reader)
                {
                    Statistics st = new Statistics();
                    // Each row fills a fresh Statistics object through the factory, which receives
                    // both the row and its reader. The rows keep the query's order by table,
                    // column and statistic name.
                    factory.Assign(st, row, reader);
                    list.Add(st);
                }
            }

            return list;
        }
    }
}
