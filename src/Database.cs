/*
 * Holds a database by name, plus a list of databases sorted by string key.
 */
using System.Collections.Generic;

namespace Zalvalin.Dbms
{
    public class Database
    {
        public string Name;
        override public string ToString()
        {
            return Name;
        }
    }
    public class DatabaseList : SortedList<string, Database>
    {
    }
}
