/*
 * Maps group names to row readers, sorted by name; adding an existing group replaces it, and Reset
 * puts an empty reader in its place.
 */
using System.Collections.Generic;

using Zalvalin.Basics;

namespace Zalvalin.Dbms {
    public class SchemaContents : SortedList<string,SqlRowReader> {
        public void Reset(string group) {
            if (this.ContainsKey(group)) {
                Remove(group);
            }
            Add(group, new SqlRowReader());
        }
        public void Add(string group, SqlRowReader table) {
            if (ContainsKey(group)) Remove(group);
            base.Add(group, table);
        }
    }
  
}
