/*
 * Gives each test its own SQLite copy of the sample in a new temp folder, a SQL Server-style
 * connection string naming that file, and controllers built from command-line options; Dispose
 * deletes the folder. Parallel test runs are turned off here, and NotApplied and the CommandArgs
 * options are static and shared by all tests.
 */
using System;
using System.Data.Common;
using System.IO;
using SqlServerStandIn;
using Xunit;
using Zalvalin.Dbms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dbms.Tests
{
    /// <summary>
    /// A fresh copy of the stand-in's sample database for each test.
    /// </summary>
    public class SampleDatabase : IDisposable
    {
        public static readonly string SchemaFile = Path.Combine(AppContext.BaseDirectory, "sample-schema.xml");

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "dbms-" + Guid.NewGuid().ToString("N"));
        public readonly string ConnectionString;

        static SampleDatabase()
        {
            // Runs once before any instance, so any lookup of System.Data.SqlClient in
            // DbProviderFactories gets StandInFactory.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", StandInFactory.Instance);
        }

        public SampleDatabase()
        {
            Directory.CreateDirectory(Folder);
            StandInHost.CreateSample(Path.Combine(Folder, "sample.db"));
            ConnectionString = "Server=localhost;Database=" + Path.Combine(Folder, "sample.db") + ";Integrated Security=true";
            // Clears static state from earlier tests: the NotApplied log, and the four ignore and
            // filter options, which are reset by parsing empty values.
            StandInCommand.NotApplied.Clear();
            new CommandArgs(new string[] { "Test", "-ign", "", "-ignns", "", "-filter", "", "-filterns", "" });
        }

        public string PathOf(string file)
        {
            return Path.Combine(Folder, file);
        }

        /// <summary>
        /// A controller joined to this database as the start joins it, from command-line options.
        /// </summary>
        public RdbmsController Controller(params string[] options)
        {
            // Builds "Test -cn <connection>" followed by the options, so they are parsed just as
            // on the command line.
            string[] args = new string[options.Length + 3];
            args[0] = "Test";
            args[1] = "-cn";
            args[2] = ConnectionString;
            options.CopyTo(args, 3);
            RdbmsController controller = new RdbmsController();
            controller.SetParameters(new CommandArgs(args));
            return controller;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
