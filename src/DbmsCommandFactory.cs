/*
 * Supplies a factory for commands that refuses row-based assignment, and a lazily built registry
 * of all types carrying DbmsCommandAttribute in loaded assemblies. Each registry entry creates a
 * new instance of its type through its parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Zalvalin.Basics;

namespace Zalvalin.Dbms {
    /**
     * \ingroup DbmsLibrary
     * \brief Hilfsklasse beim Laden der Datenbank-Informationen 
     */

    public class DbmsCommandFactory : BasicDbmsFactory {
        public DbmsCommandFactory(DatabaseFactory f)
            : base(f) {
        }

        /**
         * Nicht relevant
         */
        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable) {
            // Commands are not loaded from result rows, so this overload always throws.
            throw new Exception("Methode darf so nicht aufgerufen werden");
        }

    }

    public class DbmsCommandEntry {
        public Type DbmsCommand;

        public DbmsCommandEntry(Type dbmsCommand) {
            DbmsCommand = dbmsCommand;
        }

        /// <summary>
        /// Needs a public parameterless constructor; each call returns a new object.
        /// </summary>
        public DbmsCommand CreateInstance() {
            return (DbmsCommand)Activator.CreateInstance(this.DbmsCommand);
        }
    }

    public class DbmsCommandList : List<DbmsCommandEntry> {
        private static DbmsCommandList _Instanz = null;

        public DbmsCommandList() {
        }

        /// <summary>
        /// Only assemblies already loaded when the list is first built are scanned.
        /// </summary>
        private static DbmsCommandList CollectDbmsCommands() {
            DbmsCommandList list = new DbmsCommandList();

            Assembly[] assems = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assemb in assems) {

                if (assemb.IsDynamic) {
                    continue;
                }

                // An exception while reading one assembly is written to the console, and the
                // remaining assemblies are still scanned.
                try {
                    Type[] types = assemb.GetTypes();
                    foreach (Type ty in types) {
                        // Attribute.GetCustomAttributes includes inherited attributes, so
                        // subclasses of a marked type are registered too.
                        Attribute[] attrs = System.Attribute.GetCustomAttributes(ty);
                        foreach (Attribute at in attrs) {
                            if (at is DbmsCommandAttribute) {

                                DbmsCommandEntry a = new DbmsCommandEntry(ty);
                                list.Add(a);
                            }
                        }
                    }
                }
                catch (Exception x) {
                    Console.WriteLine(x.ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// Built on first access and then cached for the lifetime of the process.
        /// </summary>
        public static DbmsCommandList Instanz {
            get {
                if (_Instanz == null) {
                    _Instanz = DbmsCommandList.CollectDbmsCommands();
                }
                return _Instanz;
            }
        }
    }

}
