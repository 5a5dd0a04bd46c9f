/*
 * Drives one SimulatorManager from a row of buttons and shows its progress. SetSimulator must be
 * called before any button is clicked; it moves the progress subscription to the new simulator and
 * resets the row. While a run is in progress, the set-up and run buttons are disabled. Progress
 * events are marshalled to the UI thread and ignored unless they come from the current simulator;
 * they update the bar and the message, and re-enable the buttons on an end status. A successful
 * load raises SetupLoaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PDNAnalyzer.Common;
using PDNAnalyzer.Source_Code;

namespace PDNAnalyzer.WPF
{
    /// <summary>
    /// The main panel's simulation row: load and save the set-up (.pidc_config), run and cancel the
    /// simulation, and its progress with the message of its stage or end.
    /// </summary>
    public class SimulationBar : FlowLayoutPanel
    {
        private readonly Button loadButton = new Button { Text = "Load set-up", AutoSize = true };
        private readonly Button saveButton = new Button { Text = "Save set-up", AutoSize = true };
        private readonly Button runButton = new Button { Text = "Run", AutoSize = true };
        private readonly Button cancelButton = new Button { Text = "Cancel", AutoSize = true, Enabled = false };
        private readonly ProgressBar progressBar = new ProgressBar { Width = 120 };
        private readonly Label statusLabel = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
        private SimulatorManager simulator;

        /// <summary>Raised when a set-up has been loaded into the simulator.</summary>
        public event EventHandler SetupLoaded;

        public SimulationBar()
        {
            Height = 32;
            Controls.AddRange(new Control[] { loadButton, saveButton, runButton, cancelButton, progressBar, statusLabel });
            loadButton.Click += (s, e) =>
            {
                if (LoadSaveConfig.LoadPIDCConfig(simulator))
                {
                    ShowSetup("Set-up loaded");
                    SetupLoaded?.Invoke(this, EventArgs.Empty);
                }
            };
            // If saving fails, the label keeps its current text.
            saveButton.Click += (s, e) => ShowSetup(LoadSaveConfig.SavePIDCConfig(simulator) ? "Set-up saved" : statusLabel.Text);
            runButton.Click += (s, e) =>
            {
                // The buttons are locked before Run and then set from IsRunningSimulation, so a
                // run that ends or fails before Run returns leaves them usable again.
                SetRunning(true);
                // The simulator may come from the batch panel's View Result; this run is not the batch's.
                simulator.RunInBatch = false;
                simulator.Run(false);
                SetRunning(simulator.IsRunningSimulation);
            };
            cancelButton.Click += (s, e) => simulator.CancelSolver();
        }

        public void SetSimulator(SimulatorManager newSimulator)
        {
            if (simulator != null)
            {
                simulator.SimulationProgressChanged -= Simulator_SimulationProgressChanged;
            }

            simulator = newSimulator;
            // newSimulator is used without a null check, so it must not be null.
            simulator.SimulationProgressChanged += Simulator_SimulationProgressChanged;
            SetRunning(simulator.IsRunningSimulation);
            statusLabel.Text = "";
            progressBar.Value = 0;
        }

        private void ShowSetup(string text)
        {
            statusLabel.Text = text;
        }

        private void SetRunning(bool isRunning)
        {
            loadButton.Enabled = saveButton.Enabled = runButton.Enabled = !isRunning;
            cancelButton.Enabled = isRunning;
        }

        private void Simulator_SimulationProgressChanged(object sender, SimulationProgressChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                // The handler re-enters itself on the UI thread with the same arguments.
                BeginInvoke(new Action(() => Simulator_SimulationProgressChanged(sender, e)));
                return;
            }

            // This check runs after marshalling, so an event queued by a simulator that was
            // replaced in the meantime is dropped.
            if (sender != simulator)
            {
                return;
            }

            // ProgressBar.Value throws outside 0..100, hence the clamp; an empty message keeps the
            // previous status text.
            progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            if (!string.IsNullOrEmpty(e.Message))
            {
                statusLabel.Text = e.Message;
            }

            // Only the two end statuses unlock the buttons; any other status just moves the bar.
            if (e.Status == ProgressStatus.EndFailed || e.Status == ProgressStatus.EndSuccessfullly)
            {
                SetRunning(false);
            }
        }
    }
}
