/*
 * Drives Program.Main and CommandArgs against a fresh sample database per test. Main's exit code
 * and printed text are captured by swapping Console.Out around each call. The checks cover long
 * and short option names, a numbered connection taken ahead of -cn, and how SqlServer displays and
 * compares connection strings.
 */
using System;
using System.IO;
using Xunit;
using Zalvalin.Basics;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    /// <summary>
    /// Jobs 13 and 14: the options, the start and the connection helpers.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// The finally restores the real console even when Main throws, so later tests do not write
        /// into this StringWriter.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        [Fact]
        public void WithoutACommandTheCommandsAreListed()
        {
            string output;
            // No arguments and an unknown name both end in the usage listing: exit code 1, with
            // each command's name and description.
            Assert.Equal(1, Run(out output));
            Assert.Contains("DatabaseUpgradeScript - Datenbankänderungen als SQL-Skript", output);
            Assert.Contains("SchemaExport - Schema Exportieren", output);
            Assert.Equal(1, Run(out output, "NoSuchCommand"));
            Assert.Contains("UpdateStatistics", output);
        }

        [Fact]
        public void CommandNamesIgnoreCaseAndPrintTheirComments()
        {
            string output;
            // A lower-case command name still runs SchemaExport (exit 0), and its Action comments
            // reach the console.
            Assert.Equal(0, Run(out output, "schemaexport", "-cn", db.ConnectionString, "-schema", db.PathOf("x.xml")));
            Assert.Contains("Schema-Export", output);
            Assert.True(File.Exists(db.PathOf("x.xml")));
        }

        [Fact]
        public void OptionsAreReadByTheirNames()
        {
            // Mixes upper-case, long and short names; the final "-o" has no value, and OutputFile
            // is still expected to be the "o.sql" from -output-file.
            CommandArgs args = new CommandArgs(new string[] { "Cmd", "-CN", "Server=a;Database=b", "-output-file", "o.sql", "-schema", "s.xml",
                "-tablename", "T", "-fi", "false", "-ignore", "x.*", "-ignns", "tmp", "-filter", "y", "-filternamespaces", "dbo", "-o" });

            Assert.Equal("Cmd", args.Command);
            Assert.Equal("Server=a;Database=b", args.ConnectionString);
            Assert.Equal("o.sql", args.OutputFile);
            Assert.Equal("s.xml", args.SchemaFile);
            Assert.Equal("T", args.TableName);
            Assert.False(args.ForeignIndexes);
            // These four are read through the class, so each parse overwrites values that later
            // tests see; SampleDatabase's constructor parses empty ones for that.
            Assert.Equal("x.*", CommandArgs.IgnoreObjects);
            Assert.Equal("tmp", CommandArgs.IgnoreNamespaces);
            Assert.Equal("y", CommandArgs.FilterObjects);
            Assert.Equal("dbo", CommandArgs.FilterNamespaces);
            // "-fi ja" gives true, just as "false" gives false above.
            Assert.True(new CommandArgs(new string[] { "Cmd", "-fi", "ja" }).ForeignIndexes);
        }

        [Fact]
        public void NumberedConnectionComesFromTheSettingsFile()
        {
            CommandArgs args = new CommandArgs(new string[] { "Cmd", "-cnnum", "1", "-cn", "Server=other;Database=x" });
            // -cnnum 1 wins over the -cn after it, and the connection string comes from numbered
            // entry 1.
            Assert.Equal("Server=localhost;Database=sample.db;Integrated Security=true", args.DataConnection.ConnectionString);

            RdbmsController controller = new RdbmsController();
            controller.SetParameters(args);
            Assert.Same(args.DataConnection, controller.DataConnection);

            // An unknown connection number throws, and the message names it in quotes.
            Exception x = Assert.Throws<Exception>(() => new CommandArgs(new string[] { "Cmd", "-connectionumber", "7" }));
            Assert.Contains("'7'", x.Message);
        }

        [Fact]
        public void ConnectionStringsAreShownAndCompared()
        {
            // Display form is user@server/database, or server/database with no user. Comparison
            // ignores case and the difference between login styles, but not a different server.
            Assert.Equal("sa@DB1/Sales", SqlServer.GetDisplayConnectionString("Data Source=DB1;Initial Catalog=Sales;User ID=sa;Password=x"));
            Assert.Equal("DB1/Sales", SqlServer.GetDisplayConnectionString("Server=DB1;Database=Sales;Integrated Security=true"));
            Assert.True(SqlServer.CompareConnectionString("Server=db1;Database=SALES;User ID=a", "Data Source=DB1;Initial Catalog=Sales;Integrated Security=true"));
            Assert.False(SqlServer.CompareConnectionString("Server=db1;Database=Sales", "Server=db2;Database=Sales"));
            Assert.Equal("Sales", new CommandArgs(new string[] { "Cmd", "-cn", "Server=DB1;Database=Sales" }).DatabaseName);
        }
    }
}
