using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DXP;
using EDP;
using PDNAnalyzer.AD;

namespace PDNAnalyzer.Source_Code
{
    /// <summary>
    /// The host's panel around the main UI: notifications are passed on to it, and each PCB
    /// document it is set to gets its board's simulator, one per board for the life of the view.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class CstPIDCServerPanelView : ServerPanelView
    {
        private readonly IMainUI mainUI;
        private readonly Dictionary<PCB.IPCB_Board, SimulatorManager> simulators = new Dictionary<PCB.IPCB_Board, SimulatorManager>();

        public CstPIDCServerPanelView(IMainUI mainUI, string argViewName, string argCaption)
            : base(mainUI.GetForm(), argViewName, argCaption)
        {
            this.mainUI = mainUI;
        }

        /// <summary>
        /// The simulator of the board the panel shows; null before a board is shown.
        /// </summary>
        public SimulatorManager CurrentSimulator { get; private set; }

        protected override void ShowImpl()
        {
            base.ShowImpl();
            mainUI.UpdateLayout();
            mainUI.SetFocus();
        }

        protected override void ReceiveNotificationImpl(INotification argNotification)
        {
            mainUI.ReceiveNotification(argNotification);
        }

        /// <summary>
        /// Shows a PCB document's board and binds the result panel, when there is one, to its simulator;
        /// a given simulator becomes that board's simulator. Other kinds, the scratch board and a board
        /// that cannot be loaded leave the panels as they were.
        /// </summary>
        internal void SetState_FromServerDocument(IServerDocument serverDocument, SimulatorManager simulator)
        {
            if (serverDocument == null || !string.Equals(serverDocument.GetKind(), "PCB", StringComparison.OrdinalIgnoreCase)
                || serverDocument.GetFileName().Contains(PDNAnalyzer.Common.ConstValue.DummyFileName))
            {
                return;
            }

            PCB.IPCB_Board board = PCB.IPCB_ServerInterfaceHelper.LoadPCBBoardByPath(PCB.GlobalVars.PCBServer, serverDocument.GetFileName());
            if (board == null)
            {
                return;
            }

            if (simulator != null)
            {
                simulators[board] = simulator;
            }
            else if (!simulators.TryGetValue(board, out simulator))
            {
                simulator = new SimulatorManager(board);
                simulators.Add(board, simulator);
            }

            CurrentSimulator = simulator;
            mainUI.SetState_FromServerDocument(serverDocument, simulator);
            (GlobalVars.Client.GetServerViewFromName(Commands.ResultPanelName) as ResultPanelView)?.SetSimulator(simulator);
        }

        /// <summary>
        /// The open PCB document of the focused project, or null when it has none.
        /// </summary>
        internal IServerDocument GetPcbDocumentFromCurrentProject()
        {
            IProject project = new ADManager().GetCurrentProject();
            if (project == null)
            {
                return null;
            }

            for (int i = 0; i < project.DM_LogicalDocumentCount(); i++)
            {
                IDocument document = project.DM_LogicalDocuments(i);
                if (document.DM_DocumentKind() == "PWPCB")
                {
                    IServerDocument serverDocument = GlobalVars.Client.GetDocumentByPath(document.DM_FullPath());
                    if (serverDocument != null)
                    {
                        return serverDocument;
                    }
                }
            }

            return null;
        }
    }
}
