/*
 * Drives schema work against one database: reading its live schema into a DatabaseModel, exporting
 * that model to an XML schema file, and upgrading the database, its views, procedures or single
 * tables from one or more schema files. Each operation builds an UpgradeWrapper through
 * CreateWrapper, which hands it the current Model, ForeignIndexes and a new DbConnector, and
 * routes its Action events to wrapper_Action. wrapper_Action turns each step into a commented
 * script block and lets Action listeners cancel it. It then either appends the block to OutputFile
 * in Scripts mode or runs the SQL with up to three attempts. Model is shared state: Export,
 * ReadDbms, ReadTable and Upgrade replace it, and later wrappers start from it.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Dient zur Steuerung der Rdbms- Upgrade- und Exportfunktionen. Die dafür benötigten
    /// Klassen sind in dieser und den anderen Klassen gekapselt, die alle aus diesem Projekt starten.
    /// </summary>
    public class RdbmsController : IDisposable
    {
        public delegate void RdbmsActionEventHandler(RdbmsController sender, RdbmsActionEventArgs e);

        /// <summary>
        /// When true, each wrapper's connection begins a transaction as soon as the wrapper is
        /// created.
        /// </summary>
        public bool IsUnitTest = false;
        public string ConnectionString = null;
        public bool ForeignIndexes = false; // default bei den Indizes

        /// <summary>
        /// wrapper_Action appends to this file, and Upgrade deletes it first.
        /// </summary>
        public string OutputFile = "script.sql";
        private string _schemaFile = "schema.xml";

        private DatabaseModel _model = null;

        public DataConnection DataConnection;

        #region Events

        /// <summary>
        /// Wird bei allen Aktionen ausgelöst. Listener können die weitere Ausführung auch unterbinden
        /// </summary>
        public event RdbmsActionEventHandler Action;

        /// <summary>
        /// Wird nur ausgelöst, wenn der Eventlistener den Vorgang unterbindet
        /// </summary>
        public event RdbmsActionEventHandler Ignored;

        /// <summary>
        /// Wird nur ausgelöst, wenn der Vorgang auf der Datenbank ausgeführt wurde
        /// </summary>
        public event RdbmsActionEventHandler Executed;

        #endregion

        #region Properties

        public string SchemaFile
        {
            get { return _schemaFile; }
        }

        public DatabaseModel Model
        {
            get { return this._model; }
            set { _model = value; }
        }

        #endregion

        #region Konstruktoren

        /// <summary>
        /// A DataConnection passed in args wins over one built from args.ConnectionString, because
        /// it is assigned afterwards; ForeignIndexes can only be switched on here.
        /// </summary>
        public void SetParameters(CommandArgs args)
        {
            if (args.OutputFile != null) OutputFile = args.OutputFile;
            if (args.SchemaFile != null) SetSchemaFile(args.SchemaFile);
            if (args.ConnectionString != null)
            {
                DataConnection = new DataConnection(args.ConnectionString);
            }
            if (args.DataConnection != null)
            {
                DataConnection = args.DataConnection;
            }
            if (args.ForeignIndexes) ForeignIndexes = true; // argument kann default-Wert nur auf true setzen
        }
        #endregion
        #region Event-Funktionen

        /// <summary>
        /// The null check is needed because an event without subscribers is null; the two helpers
        /// below do the same.
        /// </summary>
        private void FireAction(RdbmsActionEventArgs e)
        {
            if (Action != null)
            {
                Action(this, e);
            }
        }

        private void FireIgnored(RdbmsActionEventArgs e)
        {
            if (Ignored != null)
            {
                Ignored(this, e);
            }
        }

        private void FireExecuted(RdbmsActionEventArgs e)
        {
            if (Executed != null)
            {
                Executed(this, e);
            }
        }

        /// <summary>
        /// Example: parent Orders, object IX_Date and ActionMode.Create give "-- Orders.IX_Date",
        /// then the script, then GO, each on its own line; e.Object must be non-null.
        /// </summary>
        protected void wrapper_Action(UpgradeWrapper sender, RdbmsActionEventArgs e)
        {
            // auf Ignore prüfen und ggf. Eventhandler aufrufen
            string comments = "-- ";
            if (e.ParentObject != null) comments += e.ParentObject.Name + ".";
            comments += e.Object.Name;
            comments += "\r\n" + e.Script;
            if (IsSqlAction(e.Action)) comments += "\r\nGO\r\n";
            else comments += "\r\n";
            e.Comments = comments;

            FireAction(e);
            // A listener that sets Cancel stops both writing and executing; Ignored then receives
            // the same args with the marker appended.
            if (e.Cancel)
            {
                comments += "\r\n--Aktion programatisch ignoriert--";
                e.Comments = comments;
                FireIgnored(e);
            }
            // Bei Scriptausführung in Scriptdatei schreiben
            else if (e.Action != ActionMode.Ignore && sender.UpgradeMode == UpgradeMode.Scripts)
            {
                // Opened in append mode for each step, so the file collects every step of an
                // upgrade.
                using (StreamWriter sw = new StreamWriter(this.OutputFile, true, Encoding.UTF8))
                {
                    sw.WriteLine(comments);
                }
            }
            else if (e.Action != ActionMode.Ignore && IsSqlAction(e.Action))
            {
                // Each failure raises a cloned Error event. A listener can reply Ignore to stop
                // retrying, or Abort to throw. Otherwise up to three attempts are made, after
                // which the step stays unexecuted and no exception is raised.
                for (int loop = 0; loop < 3; loop++) // falls Fehler auftreten, werden bis zu 3 Versuche in Folge durchgeführt
                {
                    bool errorOccured = true;

                    try
                    {
                        using (SqlCursor r = sender.Connection.CreateCursor(e.Script))
                        {
                            r.CommandTimeout = 3600;
                            int changes = r.ExecuteNonQuery();
                            // Math.Max counts at least one change per successful statement, so a
                            // statement reporting 0 or -1 affected rows still adds 1.
                            e.Changes += Math.Max(1, changes);
                            FireExecuted(e);
                            // The wrapper's total is updated only after the Executed listeners
                            // have run.
                            sender.Changes += e.Changes;
                        }
                        errorOccured = false;
                    }
                    // bei Fehler ggf. nochmal versuchen
                    catch (Exception ex)
                    {
                        RdbmsActionEventArgs e2 = e.Clone();
                        e2.Action = ActionMode.Error;
                        e2.Comments = "";
                        // A failed second attempt is prefixed "1/3 Versuche: " and a failed third
                        // one "2/3 Versuche: ".
                        if (loop > 0) e2.Comments = loop.ToString() + "/3 Versuche: ";
                        e2.Comments += "Fehler beim Ausführen des Befehls:\r\n" + e2.Script + "\r\n--\r\n" + ex.ToString();
                        FireAction(e2);
                        // falls ignoriert wird -> Schleife unterbrechen
                        if (e2.Action == ActionMode.Ignore)
                        {
                            e.Action = ActionMode.Ignore;
                            break;
                        }
                        if (e2.Action == ActionMode.Abort)
                        {
                            e.Action = ActionMode.Abort;
                            throw (new Exception("Vorgang vom Benutzer manuell abgebrochen"));
                        }
                    }
                    if (!errorOccured)
                    {
                        break;
                    }
                }
            }

            // Kommentare immer auf Konsole anzeigen
            Console.WriteLine(comments);
        }

        private bool IsSqlAction(ActionMode action)
        {
            // These four are the only actions executed on the database and the only ones given a
            // GO separator.
            return action == ActionMode.Create || action == ActionMode.Delete || action == ActionMode.Execute || action == ActionMode.Modify;
        }

        #endregion

        #region public Funktionen

        /// <summary>
        /// Setzt die Schemadatei
        /// </summary>
        /// <param name="xmlFile">Schemadatei</param>
        public void SetSchemaFile(string xmlFile)
        {
            _schemaFile = xmlFile;
        }

        /// <summary>
        /// Reads the live database into Model and writes it to SchemaFile, not to OutputFile.
        /// </summary>
        public bool Export()
        {
            if (_schemaFile == null)
            {
                throw new Exception("No Output Schema File specified, use '-schema' command line attribute");
            }

            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                this._model = DatabaseFactory.ReadRdbms(wrapper);

                return Model.ExportRdbms(_schemaFile);
            }
        }

        /// <summary>
        /// Replaces Model with the live schema and returns the wrapper's factory to the caller
        /// after the wrapper is disposed.
        /// </summary>
        public DatabaseFactory ReadDbms(ReadDbmsMode mode)
        {
            DatabaseFactory factory;
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                wrapper.Mode = mode;
                this._model = DatabaseFactory.ReadRdbms(wrapper);
                factory = wrapper.Factory;
            }
            return factory;
        }

        public DatabaseFactory ReadTable(string tableName, ReadDbmsMode mode)
        {
            DatabaseFactory factory;
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                wrapper.Mode = mode;
                // Same as ReadDbms, except that the table name is handed to the wrapper before
                // reading.
                wrapper.TableName = tableName;
                this._model = DatabaseFactory.ReadRdbms(wrapper);
                factory = wrapper.Factory;
            }
            return factory;
        }

        public int Upgrade(UpgradeMode mode)
        {
            if (Zeichen.Eq(SchemaFile, this.OutputFile)) throw new Exception("Schema and Output Files are identical");

            // wrapper_Action only appends, so script text from an earlier run is removed first.
            if (File.Exists(this.OutputFile)) File.Delete(this.OutputFile);

            string[] files = _schemaFile.Split(';');
            int changes = 0;
            foreach (string file in files)
            {
                // Example: "a.xml;b.xml" runs two passes, each with its own wrapper and freshly
                // imported model, and sums their changes; with a single file, a Model already set
                // is reused instead of importing.
                if (files.Length > 1) Model = null; // reset model to get its new state

                using (UpgradeWrapper wrapper = CreateWrapper())
                {
                    // The wrapper was created before this import, so the model reaches the factory
                    // through the explicit wrapper.Factory.Model assignment below.
                    if (_model == null) { Model = DatabaseModel.ImportRdbms(file); }
                    if (this._model == null) { throw (new Exception("No Input Schema is specified")); }

                    wrapper.UpgradeMode = mode;

                    // manuelle Updates ausführen
                    changes += ExecuteManualUpdateRoutines(wrapper, ExecutionTimePoint.BeforeDbmsUpdate);

                    // Upgrade durchführen
                    wrapper.Factory.Model = this.Model;
                    // The manual routines run before and after this step with the same wrapper and
                    // connection.
                    changes += wrapper.Factory.Upgrade(wrapper);

                    // manuelle Updates ausführen
                    changes += ExecuteManualUpdateRoutines(wrapper, ExecutionTimePoint.AfterDbmsUpdate);
                }
            }

            return changes;
        }

        public int UpgradeTable(string tableName)
        {
            int changes = 0;
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                // Always reloads the schema files and ignores any Model already set; the first
                // file that holds the table is used.
                foreach (string file in this.SchemaFile.Split(';'))
                {
                    wrapper.Model = DatabaseModel.ImportRdbms(file); // has not been read yet
                    // If no file contains the table, the model of the last file stays loaded.
                    if (wrapper.Model.GetTable(tableName) != null) break;
                }
                wrapper.UpgradeMode = UpgradeMode.Upgrade;
                wrapper.DbmsModel = DatabaseFactory.ReadRdbms(wrapper);

                changes += wrapper.Factory.UpgradeTable(wrapper, tableName);
            }
            return changes;
        }

        /// <summary>
        /// Routines are filtered by time point, created anew on each call, and skipped when
        /// Validate rejects this controller; their reported changes are summed.
        /// </summary>
        protected int ExecuteManualUpdateRoutines(UpgradeWrapper wrapper, ExecutionTimePoint timepoint)
        {
            int changes = 0;
            foreach (UpdateRoutineEntry urEntry in UpdateRoutineList.Instanz)
            {
                if (urEntry.TimePoint != timepoint) continue; // irrelevant manual update

                // find relevant manual update
                UpdateRoutine ur = urEntry.CreateInstance();

                if (!ur.Validate(this)) continue; // irrelevant manual update

                changes += ur.Execute(wrapper);
            }
            return changes;
        }


        public int ExportTable(string tableName, string fileOutput)
        {
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                // Here the wrapper's Model is the live database schema, not a schema file.
                wrapper.Model = DatabaseFactory.ReadRdbms(wrapper);

                TableExporter exp = new TableExporter(tableName, fileOutput);
                return exp.Export(wrapper);
            }
        }
        public int ImportTable(string tableName, string fileInput)
        {
            int count = 0;
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                wrapper.DbmsModel = DatabaseFactory.ReadRdbms(wrapper);

                TableExporter exp = new TableExporter(tableName, fileInput);
                count = exp.Import(wrapper);
            }
            return count;
        }

        /// <summary>
        /// For each schema file, the model is reimported and the live schema read again before
        /// every view in that file is upgraded; recreate is passed to each view's Upgrade.
        /// </summary>
        public int UpdateViews(bool recreate = false)
        {
            int changes = 0;
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                string[] files = SchemaFile.Split(';');
                foreach (string file in files)
                {
                    wrapper.Model = DatabaseModel.ImportRdbms(file); // model schema
                    wrapper.UpgradeMode = UpgradeMode.Upgrade;
                    wrapper.DbmsModel = DatabaseFactory.ReadRdbms(wrapper); // DBMS schema

                    foreach (View view in wrapper.Model.Views)
                    {
                        changes += wrapper.Factory.View.Upgrade(view, recreate);
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Same flow as UpdateViews, applied to procedures.
        /// </summary>
        public int UpdateProcedures(bool recreate = false)
        {
            int changes = 0;
            using (UpgradeWrapper wrapper = CreateWrapper())
            {
                string[] files = SchemaFile.Split(';');
                foreach (string file in files)
                {
                    wrapper.Model = DatabaseModel.ImportRdbms(file); // model schema
                    wrapper.UpgradeMode = UpgradeMode.Upgrade;
                    wrapper.DbmsModel = DatabaseFactory.ReadRdbms(wrapper); // DBMS schema

                    foreach (Procedure proc in wrapper.Model.Procedures)
                    {
                        changes += wrapper.Factory.Procedure.Upgrade(proc, recreate);
                    }
                }
            }
            return changes;
        }

        #endregion
        #region private Funktionen

        protected DbConnector CreateConnection()
        {
            // A DataConnection is built from ConnectionString only when none was set; every call
            // returns a new DbConnector on it.
            if (DataConnection == null && !String.IsNullOrEmpty(ConnectionString)) DataConnection = new DataConnection(ConnectionString);

            DbConnector connection = new DbConnector(this.DataConnection);
            return connection;
        }


        private UpgradeWrapper CreateWrapper(DbConnector cn)
        {
            UpgradeWrapper wr = new UpgradeWrapper();
            wr.Connection = cn;
            if (IsUnitTest) { wr.Connection.BeginTransaction(); } // unit testing
            wr.Model = Model;
            // Every wrapper reports its steps here, so they are written or executed by
            // wrapper_Action.
            wr.Action += new UpgradeWrapper.RdbmsActionEventHandler(wrapper_Action);
            wr.ForeignIndexes = this.ForeignIndexes;
            return wr;
        }

        public UpgradeWrapper CreateWrapper()
        {
            return CreateWrapper(CreateConnection());
        }
        #endregion



        public void Dispose()
        {
            // Only the model is disposed; DataConnection is left untouched.
            if(Model != null) Model.Dispose();
        }
    }
}
