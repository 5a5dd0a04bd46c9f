// Stand-in for the host application: does the host's part and no more. It opens a board file as the
// current document, loads a plug-in assembly, calls CSharpPlugin.PluginFactory.InvokePluginFactory
// and runs a named command with its parameter string.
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
            var testMode = args.Contains("--test-mode");
            args = Session.TakeOptions(args.Where(a => a != "--test-mode").ToArray());
            if (HostActions.TryRun(args, testMode, out var exitCode)) return exitCode;
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Host.exe [--test-mode] <plug-in assembly> <board.json> <command> [parameters]");
                return 2;
            }

            var client = new DXP.Client { TestMode = testMode };
            DXP.GlobalVars.Client = client;
            client.OpenBoard(args[1]);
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

        /// <summary>Loads the plug-in assembly and calls its factory as the host does.</summary>
        public static object LoadPlugin(DXP.IClient client, string assemblyPath)
        {
            var assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            var factory = Activator.CreateInstance(assembly.GetType("CSharpPlugin.PluginFactory", true));
            return factory.GetType().GetMethod("InvokePluginFactory").Invoke(factory, new object[] { client });
        }
    }
}
