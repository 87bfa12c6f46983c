using Zalvalin.Basics;
using System;
using System.Data.SqlClient;
using System.Data;

namespace Zalvalin.Dbms {
    /**
     * \ingroup DbmsLibrary
     * \brief Klasse zur Bündelung von Hilfs-Variablen beim Generieren/Aktualisieren des Dbms
     */
    public class UpgradeWrapper : IDisposable {
        public DatabaseModel       Model;  // Model aus XML-Datei, gewünschter Zustand, aktuelle Kopie
        public DatabaseModel       DbmsModel; // aus DBMS eingelesene Tabellen. Veränderung im Folgenden.
        public bool	                ForeignIndexes = false; // Falls in Konstraints Index enthalten sind
        private DatabaseFactory     _Factory = null;   // DbmsFactory ist vom Dbms-Typ abhängig
        public UpgradeMode          UpgradeMode = UpgradeMode.Scripts; // arbeiten oder Statements
        public DbConnector          Connection = null; // aktuelle Verbindung
        public bool                 UpgradeForeignKeys = true; // Fremdschlüssel ändern
        public int                  Changes = 0;		// solange ungleich 0 Aktualisierung erforderlich

        public ReadDbmsMode         Mode = ReadDbmsMode.Upgrade;
        internal DependencyList     DroppedDependencies = new DependencyList();

        public string               TableName;  // aktuelle Tabelle
        public Table                Table;      // aktuelle Tabelle
        public Column               Column;     // aktuelle Column
        public TableConstraint      Constraint; // aktuelle Tabellen-Restriktion
        public View                 View;       // aktuelle View
        public Procedure            Procedure;  // aktuelle Prozedur/Funktion

        /// <summary>
        /// The factory is created lazily from this wrapper on first access. Setting it overrides
        /// the factory that would be created.
        /// </summary>
        public DatabaseFactory Factory {
            get {
                if (_Factory == null)
                    _Factory = DatabaseFactory.CreateFactory(this);
                return _Factory;
            }
            set {
                _Factory = value;
            }
        }


        public void FireAction(RdbmsActionEventArgs e) {
            if (Action != null) {
                Action(this, e);
            }
        }
        
        internal RdbmsActionEventArgs FireAction(ActionMode action, BasicSchemaContent dbmsObject, string script) {
            return FireAction(action, dbmsObject, null, script);
        }

        /**
         * rufe Aktions-Ereignis auf
         * \param action	Art der SQL-Anweisung bzw. Typ des Commands
         * \param dbmsObject das betroffene Objekt (Dbms-Element)
         * \param relatedObject falls abhängiges Objekt gelöscht oder erstellt wird
         * \param script	der betreffende SQL-Befehlstext
         */
        internal RdbmsActionEventArgs FireAction(ActionMode action, BasicSchemaContent dbmsObject, BasicSchemaContent relatedObject, string script) {
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = action;
            e.Object = dbmsObject;
            e.Wrapper = this;
            // dbmsObject must not be null, because its ObjectType is read here.
            e.ObjectType = dbmsObject.ObjectType;
            e.ParentObject = relatedObject;
            e.Script = script;
            // Handlers get the same args object that is returned, so the caller can read back
            // changes a handler made, such as Cancel or Script.
            FireAction(e);
            return e;
        }
        
        /**
         * \defgroup Events Ereignisse während des Upgrade-Vorgangs
         */

        /**
         * EventHandler Delegate: Im Defaultfall werden alle SQL-Einanweisungen während des Upgrades
         * auf die Standard-Ausgabe (Console) ausgegeben
         */
        public delegate void RdbmsActionEventHandler(UpgradeWrapper sender, RdbmsActionEventArgs e);

        /**
         * Ereignis wird bei jedem Aktions-Schritt der Datenerstellung aktualisiert.
         * Alle SQL-Einanweisungen während des Upgrades werden auf das Event ausgegeben.
         * Für dieses Event wird ein Eventhandler bereitgestellt. Durch den sender,
         * übergibt dieser das Wrapper-Objekt (dbmsWrapper.cs). Dadurch kann in der verwendenden Anwendung
         * auf sämtliche Informationen des Upgrade-Prozesses zugegriffen werden.
         */
        public event RdbmsActionEventHandler Action;


        /// <summary>
        /// Disposing the wrapper disposes its connection and clears it. The models are not
        /// released.
        /// </summary>
        public void Dispose() {
            if (Connection != null)
                Connection.Dispose();
            Connection = null;
        }

    }
}
