/*
 * Sorts constraint columns ascending by ORDINAL_POSITION, returning the difference of the two
 * positions.
 */
using System.Collections.Generic;

namespace Zalvalin.Dbms
{
    public class ConstraintColumnOrdinalNumberComparer : Comparer<ConstraintColumn> 
    { 
        public override int Compare(ConstraintColumn x, ConstraintColumn y) 
        { 
            return x.ORDINAL_POSITION - y.ORDINAL_POSITION; 
        }
    }
}
