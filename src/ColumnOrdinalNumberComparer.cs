/*
 * Sorts columns ascending by ORDINAL_POSITION, returning the difference of the two positions.
 */
using System.Collections.Generic;

namespace Zalvalin.Dbms
{
    public class ColumnOrdinalNumberComparer : Comparer<Column> 
    { 
        public override int Compare(Column x, Column y) 
        { 
            return x.ORDINAL_POSITION - y.ORDINAL_POSITION; 
        }
    }
}
