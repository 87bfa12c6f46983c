/*
 * Builds the options from the arguments and opens one controller with them. It then runs either
 * ExportTable, ImportTable or UpgradeTable, or the first entry in DbmsCommandList whose name
 * matches, printing its result, and returns 0. When nothing matches, the controller is disposed
 * and a usage text listing each entry's description is printed, returning 1.
 */
using System;

using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// The command line: Dbms &lt;command&gt; [-option value ...]. The command is the class name of
    /// a listed DbmsCommand, or ExportTable, ImportTable or UpgradeTable with -table.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            CommandArgs cmdArgs = new CommandArgs(args);
            using (RdbmsController controller = new RdbmsController())
            {
                // Options are applied before the command name is looked at, so even a run that
                // ends in the usage text first joins a connection from them.
                controller.SetParameters(cmdArgs);

                // The three table commands are checked before the list, so a listed command with
                // one of these names would never be reached.
                if (Zeichen.Eq(cmdArgs.Command, "ExportTable"))
                {
                    Console.WriteLine(controller.ExportTable(cmdArgs.TableName, controller.OutputFile) + " rows exported");
                    return 0;
                }
                if (Zeichen.Eq(cmdArgs.Command, "ImportTable"))
                {
                    Console.WriteLine(controller.ImportTable(cmdArgs.TableName, controller.OutputFile) + " rows imported");
                    return 0;
                }
                if (Zeichen.Eq(cmdArgs.Command, "UpgradeTable"))
                {
                    Console.WriteLine(controller.UpgradeTable(cmdArgs.TableName) + " changes");
                    return 0;
                }

                foreach (DbmsCommandEntry entry in DbmsCommandList.Instanz)
                {
                    if (Zeichen.Ne(entry.DbmsCommand.Name, cmdArgs.Command)) continue;
                    DbmsCommand command = entry.CreateInstance();
                    // Each Action event from the command prints its Comments on its own line.
                    command.Action += (sender, e) => Console.WriteLine(e.Comments);
                    command.Execute(controller);
                    return 0;
                }
            }

            // Reached with no arguments as well as with an unknown command name.
            Console.WriteLine("Usage: Dbms <command> [-cn connection | -cnnum number] [-schema file] [-o file] [-table name] ...");
            Console.WriteLine("Commands:");
            foreach (DbmsCommandEntry entry in DbmsCommandList.Instanz)
            {
                Console.WriteLine("  " + entry.DbmsCommand.Name + " - " + entry.CreateInstance().Description);
            }
            Console.WriteLine("  ExportTable, ImportTable, UpgradeTable - with -table");
            return 1;
        }
    }
}
