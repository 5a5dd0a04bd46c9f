using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DXP;
using PDNAnalyzer.Source_Code;

namespace PDNAnalyzer.WPF
{
    /// <summary>
    /// The main panel: the connection graphic of the current board's simulator under a line that
    /// names the board and the simulation row (set-up, run, progress).
    /// </summary>
    public class MainUiShell : ServerPanelForm, IMainUI
    {
        private readonly Label boardLabel = new Label();
        private readonly ConnectionGraphicControl connectionGraphic = new ConnectionGraphicControl();
        private readonly SimulationBar simulationBar = new SimulationBar { Dock = DockStyle.Top };
        private SimulatorManager simulator;

        public MainUiShell()
        {
            boardLabel.Dock = DockStyle.Top;
            boardLabel.Text = "No PCB document";
            connectionGraphic.Dock = DockStyle.Fill;
            ClientSize = new Size(connectionGraphic.Width, connectionGraphic.Height + boardLabel.Height + simulationBar.Height);
            Controls.Add(connectionGraphic);
            Controls.Add(simulationBar);
            Controls.Add(boardLabel);
            simulationBar.SetupLoaded += (s, e) => ShowSimulator();
        }

        public ServerPanelForm GetForm()
        {
            return this;
        }

        /// <summary>
        /// A PCB document that gets the focus becomes the shown board; when a PCB document closes,
        /// the panel stays enabled only while the project still has a PCB document.
        /// </summary>
        public void ReceiveNotification(INotification argNotification)
        {
            if (argNotification == null || argNotification.GetNotificationType() != "melnotro.dxp.document")
            {
                return;
            }

            IDataForDocumentNotification data = argNotification.GetNotificationData() as IDataForDocumentNotification;
            IServerDocument serverDoc = data == null ? null : IDataForDocumentNotificationHelper.GetServerDocument(data);
            if (serverDoc == null || !string.Equals(serverDoc.GetKind(), "PCB", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (argNotification.GetNotificationCode() == 3)
            {
                Commands.MainPanelView.SetState_FromServerDocument(serverDoc, null);
            }
            else if (argNotification.GetNotificationCode() == 19)
            {
                Enabled = Commands.MainPanelView.GetPcbDocumentFromCurrentProject() != null;
            }
        }

        public void SetState_FromServerDocument(IServerDocument pcbDoc, SimulatorManager simulator)
        {
            boardLabel.Text = "Board: " + Path.GetFileName(pcbDoc.GetFileName());
            if (this.simulator != null)
            {
                this.simulator.CsvResultLoaded -= Simulator_CsvResultLoaded;
            }

            this.simulator = simulator;
            simulator.CsvResultLoaded += Simulator_CsvResultLoaded;
            connectionGraphic.Init(simulator);
            simulationBar.SetSimulator(simulator);
            Enabled = true;
            ShowSimulator();
        }

        private void Simulator_CsvResultLoaded(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ShowSimulator));
                return;
            }

            ShowSimulator();
        }

        /// <summary>
        /// The connection graphic shows the simulator's set-up: its source, its chain of power nets
        /// over the reference net, and its first load; once results are read, theirs.
        /// </summary>
        private void ShowSimulator()
        {
            connectionGraphic.SourceDesignator = simulator.SourceCompModels.Count == 1 ? simulator.SourceCompModels[0].PwrComponent.Designator : "Source";
            connectionGraphic.SetRefNet(simulator.RefNet);
            connectionGraphic.SetPowerNets(simulator.PowerNets);
            connectionGraphic.SetCurrentLoadPinModel(simulator.LoadCompModels.FirstOrDefault());
            connectionGraphic.DrawResult = simulator.SourceCompModels.Concat(simulator.LoadCompModels).Any(m => m.ResultData.Inited);
            connectionGraphic.Invalidate();
        }

        public void UpdateLayout()
        {
            PerformLayout();
            connectionGraphic.Invalidate();
        }

        public void SetFocus()
        {
            Activate();
        }
    }
}
