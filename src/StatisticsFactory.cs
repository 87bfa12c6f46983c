using System.Text;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Factory class to deal with Statistics (Generator)
    /// </summary>
    public class StatisticsFactory : BasicDbmsFactory
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of StatisticsFactory
        /// </summary>
        /// <param name="factory"></param>
        public StatisticsFactory(DatabaseFactory factory)
            : base(factory)
        {
        }

        #endregion
        #region Overrides dataTable assignation

        /// <summary>
        /// Assign contents according to the SQL syntax
        /// </summary>
        /// <param name="basicItem"></param>
        /// <param name="r"></param>
        /// <param name="dataTable"></param>
        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            // Fields are read by column name from the statistics query row, so the query must
            // return NAME, COMBINED_NAME, TABLE_NAME, COLUMN_NAME, STATS_ID and the three flag
            // columns.
            Statistics c = (Statistics) basicItem;
            c.Name = r.GetString("NAME");
            c.CombinedName = r.GetString("COMBINED_NAME");
            c.TableName = r.GetString("TABLE_NAME");
            c.ColumnName = r.GetString("COLUMN_NAME");
            c.STATS_ID = r.GetInt32("STATS_ID");
            // The flags go through ToBoolean rather than a cast, so the row value need not already
            // be a bool.
            c.AUTO_CREATED = BasicSchemaContent.ToBoolean(r["AUTO_CREATED"]);
            c.USER_CREATED = BasicSchemaContent.ToBoolean(r["USER_CREATED"]);
            c.NO_RECOMPUTE = BasicSchemaContent.ToBoolean(r["NO_RECOMPUTE"]);
            c.STATS_ID = r.GetInt32("STATS_ID");
        }

        /// <summary>
        /// Drops by the combined name, and the action is reported against the wrapper's current
        /// table, so Wrapper.Table must be set before calling.
        /// </summary>
        public int Drop(Statistics item, UpgradeWrapper w)
        {
            string sql = string.Format("DROP STATISTICS {0}"
                ,item.CombinedName);
            RdbmsActionEventArgs a = w.FireAction(ActionMode.Delete, item, w.Table, sql);
            return a.Changes;
        }
        #endregion

    }
}
