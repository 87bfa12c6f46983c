using System.Collections.Generic;

namespace Zalvalin.Basics
{
    /// <summary>
    /// Property names of a type; Contains matches them exactly.
    /// </summary>
    public class FieldList : List<string>
    {
    }
}
