/*
 * Defines a base class for maintenance commands plus concrete commands marked with
 * DbmsCommandAttribute, each run against an RdbmsController. Most commands first call Validate,
 * which raises ValidateAction so a handler can cancel. They then do the work and raise Action with
 * RdbmsActionEventArgs. ClrIntegration and UpdateStatistics skip Validate: they raise Action
 * before running SQL over a wrapper connection from the controller, and a handler may set Cancel
 * there. The return value is a change count from the controller, or 1 or 0.
 */
using System;
using System.Data.SqlClient;

using Zalvalin.Basics;

namespace Zalvalin.Dbms {
    /**
     * \ingroup DbmsLibrary
     * \brief Liste von Dbms-Befehlen in der Aktualisierungssoftware
     */
    [DbmsCommand]
    public class DatabaseUpgrade : DbmsCommand {
        public DatabaseUpgrade() {
            this.Name = "Datenbank aktualisieren";
        }

        /// <summary>
        /// Action is raised only after the upgrade has run, to report the count; setting Cancel
        /// there changes nothing.
        /// </summary>
        public override int Execute(RdbmsController controller) {
            if (!Validate(controller)) return 0;
            int c = controller.Upgrade(UpgradeMode.Upgrade);
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = ActionMode.Execute;
            e.Comments = c.ToString() + " Datenbank-Änderungen vorgenommen.";
            FireAction(e);
            return c;
        }
    }
    /**
     * \ingroup DbmsLibrary
     * \brief Liste von Dbms-Befehlen in der Aktualisierungssoftware
     */
    [DbmsCommand]
    public class DatabaseUpgradeScript : DbmsCommand {
        public DatabaseUpgradeScript() {
            Name = "Datenbankänderungen als SQL-Skript";
        }

        /// <summary>
        /// Same flow as DatabaseUpgrade, but asks the controller for UpgradeMode.Scripts.
        /// </summary>
        public override int Execute(RdbmsController controller) {
            int count = 0;
            if (!Validate(controller))
                return count;
            count += controller.Upgrade(UpgradeMode.Scripts);
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = ActionMode.Execute;
            e.Comments = count.ToString() + " Datenbank-Änderungen vorgenommen.";
            FireAction(e);
            return count;
        }
    }
    /**
     * \ingroup DbmsLibrary
     * \brief Liste von Dbms-Befehlen in der Aktualisierungssoftware
     */
    [DbmsCommand]
    public class ViewsUpgrade : DbmsCommand {
        /// <summary>
        /// Passed to UpdateViews; false by default.
        /// </summary>
        public bool Recreate = false;
        public ViewsUpgrade() {
            Name = "Views aktualisieren/neu erstellen";
        }

        public override int Execute(RdbmsController controller) {
            int count = 0;
            if (!Validate(controller))
                return count;
            count += controller.UpdateViews(Recreate);
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = ActionMode.Execute;
            e.Comments = count.ToString() + " Datenbank-Änderungen vorgenommen.";
            FireAction(e);
            return count;
        }
    }
    /**
     * \ingroup DbmsLibrary
     * \brief Liste von Dbms-Befehlen in der Aktualisierungssoftware
     */
    [DbmsCommand]
    public class ProceduresUpgrade : DbmsCommand {
        /// <summary>
        /// Passed to UpdateProcedures; false by default.
        /// </summary>
        public bool Recreate = false;
        public ProceduresUpgrade() {
            Name = "Prozeduren und Funktionen aktualisieren/neu erstellen";
        }

        public override int Execute(RdbmsController controller) {
            int count = 0;
            if (!Validate(controller))
                return count;
            count += controller.UpdateProcedures(Recreate);
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = ActionMode.Execute;
            e.Comments = count.ToString() + " Datenbank-Änderungen vorgenommen.";
            FireAction(e);
            return count;
        }
    }
    /**
     * \ingroup DbmsLibrary
     * \brief Liste von Dbms-Befehlen in der Aktualisierungssoftware
     */
    [DbmsCommand]
    public class ClrIntegration : DbmsCommand {
        public ClrIntegration() {
            Name = "CLR-Integration aktivieren";
        }

        public override int Execute(RdbmsController controller) {
            // "clr enabled" is an advanced option, so advanced options are shown first, and
            // RECONFIGURE applies each setting.
            string sql = @"
exec sp_configure 'show advanced options', 1;

RECONFIGURE;

exec sp_configure 'clr enabled', 1;

RECONFIGURE;
";
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = ActionMode.Execute;
            e.Comments = sql;
            e.Script = sql;
            FireAction(e);
            // A handler that sets Cancel skips execution and makes the result 0.
            if(e.Cancel) return 0;
            
            // Disposing the wrapper also disposes its connection.
            using (UpgradeWrapper wrapper = controller.CreateWrapper()) {
                using(SqlCursor c = wrapper.Connection.CreateCursor(sql)) {
                    c.ExecuteNonQuery();
                }
            }
            return 1;
        }
    }
    /**
     * \if LANG_DE
     * \ingroup DbmsLibrary
     * \brief Exportiert Schema in XML-Dateien
     * \elgroup
     */
    [DbmsCommand]
    public class SchemaExport : DbmsCommand {
        public SchemaExport() {
            Name = "Schema Exportieren";
        }

        public override int Execute(RdbmsController controller) {
            if (!Validate(controller)) {
                return 0;
            }
            RdbmsActionEventArgs e = new RdbmsActionEventArgs();
            e.Action = ActionMode.Execute;
            e.Comments = "Schema-Export";
            FireAction(e);
            if(e.Cancel) return 0;
            // Returns 1 only when the controller reports a successful export.
            return controller.Export() ? 1 : 0;
        }
    }
    /**
     * \ingroup DbmsLibrary
     * \brief Aktualisierung der Systemtabellen-Information
     */
    [DbmsCommand]
    public class UpdateStatistics : DbmsCommand {
        public UpdateStatistics() {
            Name = "Datenbank-Statistiken aktualisieren";
        }

        public override int Execute(RdbmsController controller) {
            // Statistics are created first and then every statistic is updated, run one after the
            // other on one connection.
            string[] commands = new string[] {
                @"exec sp_createstats",
                @"exec sp_updatestats" };

            using( UpgradeWrapper wrapper = controller.CreateWrapper() ) {
                for( int i = 0; i < commands.Length; i++ ) {
                    using( SqlCursor cursor = wrapper.Connection.CreateCursor( commands[ i ] ) ) {
                        // Raised once per statement, with StepPosition counting from 0 and
                        // StepCount 2. Cancel stops the remaining statements, yet the method still
                        // returns 1.
                        RdbmsActionEventArgs e = new RdbmsActionEventArgs();
                        e.Action = ActionMode.Execute;
                        e.Comments = cursor.CommandText + " - wird ausgeführt ...";
                        e.Script = cursor.CommandText;
                        e.StepPosition = i;
                        e.StepCount = commands.Length;
                        e.Connection = wrapper.Connection;
                        FireAction(e);
                        if (e.Cancel) {
                            break;
                        }
                        // Set on each cursor just before it runs.
                        cursor.CommandTimeout = 720;
                        cursor.ExecuteNonQuery();
                    }
                }
            }
            return 1;
        }
    }


    /// <summary>
    /// Passed to every ValidateAction handler; any handler can set Cancel to stop the command.
    /// </summary>
    public class DbmsCommandValidateArgs : EventArgs {
        public RdbmsController Controller;
        public DbmsCommand Command;
        public bool Cancel = false;
    }


    /**
     * \ingroup DbmsLibrary
     * \brief Dbms-Befehls-Basis-Klasse.
     * Im Wesentlichen geht es um Event-Steuerung: Ausgaben bei Command-Processing.
     * In der Event-Behandlung kann man Query-String holen und modifizieren oder sogar Ablauf unterdrücken.
     * 
     */
    public abstract class DbmsCommand : BasicSchemaContent {

        private string _Description = null; // für Hilfe-Anzeige

        public string SqlCommand;

        public event DbmsCommandEventHandler Action;
        public event DbmsCommandValidateEventHandler ValidateAction;

        public abstract int Execute(RdbmsController controller);

        public override DbObjectType ObjectType {
            get {
                return DbObjectType.DbmsCommand;
            }
        }

        /// <summary>
        /// Falls back to Name when no description is set or it is empty.
        /// </summary>
        public string Description {
            get {
                if( string.IsNullOrEmpty(_Description) )
                    return Name;
                else
                    return _Description;
            }
            set {
                _Description = value;
            }
        }

        /// <summary>
        /// Returns true when no handler is attached. All handlers share one args object, so a later
        /// handler can undo an earlier Cancel.
        /// </summary>
        public virtual bool Validate(RdbmsController controller) {
            DbmsCommandValidateArgs e = new DbmsCommandValidateArgs();
            e.Controller = controller;
            e.Command = this;
            if (ValidateAction != null) {
                ValidateAction(this, e);
            }
            return !e.Cancel;
        }

        /// <summary>
        /// Does nothing without subscribers; changes handlers make to e, such as Cancel, are
        /// visible to the caller afterwards.
        /// </summary>
        protected void FireAction(RdbmsActionEventArgs e) {
            if (Action != null) {
                Action(this, e);
            }
        }
        public override string ToString() {
            return Name;
        }

    }
}
