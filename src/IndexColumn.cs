/*
 * Marks index columns as a constraint column read from the IndexColumns source.
 */
using System;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class IndexColumn : ConstraintColumn
    {
        public override string SourceName
        {
            get
            {
                    return "IndexColumns";
            }
        }
    }
}
