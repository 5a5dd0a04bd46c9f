/*
 * Hosts the Ansys EDB export inside the DXP server as a module that registers one command,
 * ExportPCBToAnsysEDB. When the command runs, the engine method reads the current PCB board and
 * command parameters, picks an output path, and calls the shared export method. That method is
 * also called directly by OutputJobHost. The noGUIMode field is set by each command run and then
 * read by the export and error handling, so the last command's parameters decide whether failures
 * show a message box or throw.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using DXP;

namespace Melnotro.Ansys.Exporter
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class GeneratorModule : ServerModule
    {
        private bool noGUIMode;
        private bool inTestMode;

        /// <summary>
        /// Hooks assembly resolution before anything else loads, so dependent DLLs next to this
        /// module can be found.
        /// </summary>
        public GeneratorModule(IClient argClient) : base(argClient, "AnsysExporter")
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            inTestMode = argClient.InTestMode();
        }

        private Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            AssemblyName name = new AssemblyName(args.Name);
            if (name.Name.EndsWith(".resources"))
            {
                return null;
            }

            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string path = Path.Combine(folder, name.Name + ".dll");

            if (!File.Exists(path))
            {
                path = Path.Combine(folder, "Ansys", name.Name + ".dll");
            }

            if (File.Exists(path))
            {
                return Assembly.LoadFrom(path);
            }

            return null;
        }

        protected override IServerDocument NewDocumentInstance(string argKind, string argFileName)
        {
            return null;
        }

        protected override void InitializeCommands()
        {
            RegisterCommand("ExportPCBToAnsysEDB", RunExportPCBToAnsysEDBEngine);
        }

        /// <summary>
        /// Wraps each command so an exception never leaves the delegate unhandled: in GUI mode it
        /// becomes an error box with the full exception text, and in no-GUI mode Helper.Error
        /// raises a new exception carrying that text.
        /// </summary>
        private void RegisterCommand(string argCommandId, CommandProc commandProc)
        {
            CommandLauncher.RegisterCommand(argCommandId,
                (IServerDocumentView view, ref string parameters) =>
                {
                    try
                    {
                        commandProc(view, ref parameters);
                    }
                    catch (Exception ex)
                    {
                        Helper.Error(ex.ToString(), noGUIMode);
                    }
                }, null);
        }

        private void RunExportPCBToAnsysEDBEngine(IServerDocumentView argContext, ref string argParameters)
        {
            PCB.IPCB_ServerInterface pcbServerInterface = PCB.GlobalVars.PCBServer;
            PCB.IPCB_Board pcbBoard = pcbServerInterface.GetCurrentPCBBoard();

            string noGuiModeParameterValue = null;
            // noGUIMode is the boolean result of the NoGUIMode lookup.
            noGUIMode = Utils.GetParamterValue(argParameters, "NoGUIMode", ref noGuiModeParameterValue);

            string outputFileName = null;
            if (!Utils.GetParamterValue(argParameters, "OutputFileName", ref outputFileName))
            {
                // Without an OutputFileName parameter the board's own path is reused with its
                // extension changed, e.g. C:\work\Board.PcbDoc becomes C:\work\Board.edb.
                outputFileName = Path.ChangeExtension(pcbBoard.GetState_FileName(), ".edb");
            }

            RunExportPCBToAnsysEDB(argContext, pcbServerInterface, pcbBoard, outputFileName);
        }

        public void RunExportPCBToAnsysEDB(IServerDocumentView pcbDocView, PCB.IPCB_ServerInterface pcbServer, PCB.IPCB_Board pcbBoard, string outputFileName)
        {
            try
            {
                IAnsysConverter converter = new AnsysConverter();
                converter.SavePCBToEDB(pcbDocView, pcbServer, pcbBoard, outputFileName);

                // The success box is suppressed both in test mode and in no-GUI mode; errors use
                // only the message text here.
                if (!inTestMode && !noGUIMode)
                {
                    Helper.Message("Successfully saved to " + outputFileName);
                }
            }
            catch (Exception ex)
            {
                Helper.Error(ex.Message, noGUIMode);
            }
        }
    }
}
