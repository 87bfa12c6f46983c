/*
 * Marks a type for registration by DbmsCommandList.
 */
using System;

namespace Zalvalin.Dbms {
    public class DbmsCommandAttribute : Attribute {
        public DbmsCommandAttribute() {
        }
    }
}
