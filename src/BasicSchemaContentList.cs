/*
 * A list of schema items with removal by name: only the first item whose Name matches under
 * Zeichen.Eq is removed, and the loop stops at once because the list has just changed.
 */
using System.Collections.Generic;

using Zalvalin.Basics;

namespace Zalvalin.Dbms
{ 
    public class BasicSchemaContentList<T> : List<T> where T : BasicSchemaContent
    {
        public void Remove(string name)
        {
            foreach (T item in this)
            {
                if (Zeichen.Eq(item.Name, name)) { Remove(item); break; }
            }
        }
    }

}
