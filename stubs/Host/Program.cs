// Stand-in for the host application: does the host's part and no more. It opens a board file as the
// current document, loads a plug-in assembly, calls CSharpPlugin.PluginFactory.InvokePluginFactory
// and runs a named command with its parameter string; with --output-job it drives the plug-in's
// OutputJobFactory as the host's output-job system does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            args = PanelPresses.TakeOptions(args);
            var testMode = args.Contains("--test-mode");
            args = Session.TakeOptions(args.Where(a => a != "--test-mode").ToArray());
            if (Dialogs.TryRun(args, testMode, out var dialogExitCode)) return dialogExitCode;
            if (PanelActions.TryRun(args, testMode, out var panelExit)) return panelExit;
            if (HostActions.TryRun(args, testMode, out var exitCode)) return exitCode;
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Host.exe [--test-mode] <plug-in assembly> <board.json> <command> [parameters]");
                Console.Error.WriteLine("       Host.exe [--test-mode] <plug-in assembly> <board.json> --output-job <folder>");
                return 2;
            }

            var client = StartClient(args[1], testMode);
            if (args[2] == "--output-job")
            {
                return RunOutputJob(client, args[0], args.Length > 3 ? args[3] : "");
            }

            var module = LoadPlugin(client, args[0]);
            Console.WriteLine("loaded " + module.GetType().FullName);

            string command = args[2], parameters = args.Length > 3 ? args[3] : "";
            if (!Session.BeforeCommand(client, command, parameters)) return 1;
            if (!client.RunCommand(command, parameters))
            {
                Console.Error.WriteLine("no module registered the command " + command);
                return 1;
            }

            Console.WriteLine("ran " + command);
            Session.Finish(client, testMode);
            return 0;
        }

        /// <summary>Starts the client with the board open as its current document.</summary>
        public static DXP.Client StartClient(string boardPath, bool testMode)
        {
            var client = new DXP.Client { TestMode = testMode };
            DXP.GlobalVars.Client = client;
            client.OpenBoard(boardPath);
            return client;
        }

        /// <summary>Loads the plug-in assembly and calls its factory as the host does.</summary>
        public static object LoadPlugin(DXP.IClient client, string assemblyPath)
        {
            var assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            var factory = Activator.CreateInstance(assembly.GetType("CSharpPlugin.PluginFactory", true));
            return factory.GetType().GetMethod("InvokePluginFactory").Invoke(factory, new object[] { client });
        }

        /// <summary>
        /// One output job on the current board: the plug-in's settings go through their parameter
        /// string as the job file keeps them, then its host names the output files, whose folders
        /// the host makes, and generates them.
        /// </summary>
        public static int RunOutputJob(DXP.IClient client, string assemblyPath, string folder)
        {
            var assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            var factory = Activator.CreateInstance(assembly.GetTypes().First(t => t.Name == "OutputJobFactory"));
            Call(factory, "Initialize", client);
            var settings = Call(factory, "CreateSettings");
            var parameters = new object[] { null };
            settings.GetType().GetMethod("ExportToParameters").Invoke(settings, parameters);
            Call(settings, "ImportFromParameters", parameters[0]);
            Console.WriteLine("settings: " + parameters[0]);

            var board = PCB.GlobalVars.PCBServer.GetCurrentPCBBoard();
            var host = Call(factory, "CreateHost");
            Call(host, "Initialize", board, folder, board.GetState_FileName());
            for (int i = 0; i < (int)Call(host, "GetOutputFilesCount"); i++)
            {
                var fileName = (string)Call(host, "GetOutputFileName", i);
                Console.WriteLine("output file: " + fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            }
            try
            {
                Call(host, "GenerateOutput");
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine("output job failed: " + ex.InnerException.Message);
                return 1;
            }
            Console.WriteLine("generated output");
            return 0;
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method).Invoke(target, args);
        }
    }
}
