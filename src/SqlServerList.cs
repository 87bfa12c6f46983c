/*
 * Builds a list of the SQL Server instances that are visible on the network, keyed and sorted by
 * display name, from the rows that SqlDataSourceEnumerator returns. Each entry is a new SqlServer
 * with only Name set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sql;

namespace Zalvalin.Dbms
{
    public class SqlServerList : SortedList<string, SqlServer>
    {
        /// <summary>
        /// Liefert die Liste der im Netzwerk sichtbaren SQL-Server zurück.
        /// </summary>
        /// <returns></returns>
        public static SqlServerList GetServerList()
        {
            SqlServerList list = new SqlServerList();
            DataTable dataSourceTable = SqlDataSourceEnumerator.Instance.GetDataSources();

            for (int i = 0; i < dataSourceTable.Rows.Count; i++)
            {
                string serverName = dataSourceTable.Rows[i]["ServerName"] as string;
                string instanceName = dataSourceTable.Rows[i]["InstanceName"] as string;

                // Instanzname anhängen
                if (!string.IsNullOrEmpty(instanceName))
                {
                    // A named instance is keyed as server\instance, so server "HOST" with instance
                    // "INST" gives "HOST\INST". A default instance has an empty instance name and
                    // keeps the bare server name.
                    serverName = serverName + @"\" + instanceName;
                }

                SqlServer srv = null;
                // A name that is reported more than once is added only once. The existing entry is
                // looked up and left as it is.
                if (list.ContainsKey(serverName))
                    srv = list[serverName];
                else
                {
                    srv = new SqlServer();
                    srv.Name = serverName;
                    list.Add(serverName, srv);
                }

            }
            return list;
        }
    }
}
