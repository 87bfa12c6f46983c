/*
 * Describes one statistics object of a table or column, read from the Stats source, and a plain
 * list to hold several of them.
 */
using System;
using System.Collections.Generic;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class Statistics : BasicSchemaContent
    {
        public override string SourceName
        {
            get
            {
                    return "Stats";
            }
        }
        public override DbObjectType ObjectType
        {
            get
            {
                return DbObjectType.Statistics;
            }
        }

        /// <summary>
        /// These are plain properties; this file fills none of them.
        /// </summary>
        public string CombinedName { get; set; }
        public string ColumnName { get; set; }
        public int STATS_ID { get; set; }
        public bool AUTO_CREATED { get; set; }
        public bool USER_CREATED { get; set; }
        public bool NO_RECOMPUTE { get; set; }
    }

    public class StatisticsList : List<Statistics>
    {
    }
}
