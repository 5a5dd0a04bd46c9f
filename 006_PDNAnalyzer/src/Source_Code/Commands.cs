using System;
using DXP;

namespace PDNAnalyzer.Source_Code
{
    /// <summary>
    /// The plug-in's commands. The module creates a new instance for every call, so what must last
    /// between calls is static.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// The main panel's view, created by the module at start.
        /// </summary>
        public static CstPIDCServerPanelView MainPanelView { get; set; }

        internal const string ResultPanelName = "PDNResultPanel";
        private const string ResultPanelCaption = "PDN Analyzer Result";

        /// <summary>
        /// The current document when it is a PCB; otherwise null.
        /// </summary>
        private static IServerDocument GetCurrentPcbDocument(IServerDocumentView view)
        {
            if (view == null && GlobalVars.Client != null)
            {
                view = GlobalVars.Client.GetCurrentView();
            }

            IServerDocument document = view == null ? null : view.GetOwnerDocument();
            if (document != null && string.Equals(document.GetKind(), "PCB", StringComparison.OrdinalIgnoreCase))
            {
                return document;
            }

            return null;
        }

        public void GetState_RunPIDC(
            IServerDocumentView argContext,
            ref String argParameters,
            ref Boolean argEnabled,
            ref Boolean argChecked,
            ref Boolean argVisible,
            ref String argCaption,
            ref String argImageFile)
        {
            argEnabled = GetCurrentPcbDocument(argContext) != null;
        }

        public void Command_RunPIDC(
            IServerDocumentView argView,
            ref String argParameters)
        {
            IServerDocument document = GetCurrentPcbDocument(argView);
            if (document != null)
            {
                ShowMainAndResultPanel(document);
            }
        }

        /// <summary>
        /// Shows the main panel for the document's board, with the given simulator or the board's
        /// own, and the result panel for the same simulator.
        /// </summary>
        public static void ShowMainAndResultPanel(IServerDocument serverDocument, SimulatorManager simulator = null)
        {
            MainPanelView.SetState_FromServerDocument(serverDocument, simulator);
            MainPanelView.Show();

            ResultPanelView resultPanelView = GlobalVars.Client.GetServerViewFromName(ResultPanelName) as ResultPanelView;
            if (resultPanelView == null)
            {
                resultPanelView = new ResultPanelView(new ResultPanel(), ResultPanelName, ResultPanelCaption);
                GlobalVars.Client.AddServerView(resultPanelView);
            }

            resultPanelView.SetSimulator(MainPanelView.CurrentSimulator);
            resultPanelView.Show();
        }
    }
}
