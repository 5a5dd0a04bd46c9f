/*
 * Runs a simulation in the background on a 0 to 100 progress scale and reports each step through
 * the SimulatorManager. One worker calls GenerateODBFile, GenerateScriptFile and RunSolver in that
 * order, reporting fixed percentages at the start and end of each phase. Its progress handler
 * stores the latest percentage and status in shared fields. A second worker reads those fields
 * and, during the ODB and solver phases, emits interim percentages so the shown progress keeps
 * moving between real reports. Start begins both workers; Cancel stops them and reports the run as
 * failed.
 */
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using PDNAnalyzer.Common;

namespace PDNAnalyzer.Source_Code
{
    class SimulatorAsync
    {
        #region Constants
        /// <summary>
        /// Percentage reported when ODB generation finishes; the timer's interim counting for the
        /// ODB phase stops one below it, at 39.
        /// </summary>
        private const int ODBPart = 40;

        private const int SettingPart = 10;

        /// <summary>
        /// Reported as the percentage at the end of the settings phase, and also used by the timer
        /// worker as its sleep length in milliseconds.
        /// </summary>
        private const int SolverPart = 50;

        private SimulatorManager simulator;

        /// <summary>
        /// Latest percentage from the simulation worker; the timer worker starts its counting from
        /// it.
        /// </summary>
        private int currentProgress;

        /// <summary>
        /// Phase last reported by the simulation worker. The timer worker's loop reads it to choose
        /// what to count and when to stop, and passes it with each timer report.
        /// </summary>
        private ProgressStatus status;

        private BackgroundWorker simulatorWorker;

        private BackgroundWorker timerWorker;

        #endregion

        public SimulatorAsync(SimulatorManager simulator)
        {
            this.simulator = simulator;

            this.simulatorWorker = new BackgroundWorker();

            this.simulatorWorker.WorkerReportsProgress = true;

            this.simulatorWorker.WorkerSupportsCancellation = true;

            this.simulatorWorker.DoWork += new DoWorkEventHandler(this.SimulatorWorker_DoWork);
            this.simulatorWorker.ProgressChanged += new ProgressChangedEventHandler(this.SimulatorWorker_ProgressChanged);
            this.simulatorWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.SimulatorWorker_RunWorkerCompleted);

            this.timerWorker = new BackgroundWorker();

            timerWorker.WorkerReportsProgress = true;

            timerWorker.WorkerSupportsCancellation = true;

            this.timerWorker.DoWork += new DoWorkEventHandler(this.TimerWorker_DoWork);

            this.timerWorker.ProgressChanged += new ProgressChangedEventHandler(this.TimerWorker_ProgressChanged);

        }


        /// <summary>
        /// SimulatorWorker_DoWork
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimulatorWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            if (this.simulator != null && worker != null)
            {
                // Each report pairs a percentage with a ProgressStatus, which the progress handler
                // casts back from UserState.
                worker.ReportProgress(1, ProgressStatus.StartODB);//1
                
                this.simulator.GenerateODBFile();

                // Cancellation is checked only here, after ODB generation returns, so a Cancel
                // during the ODB phase takes effect once that step completes; the later phases do
                // not check it.
                if (worker.CancellationPending)
                {
                    return;
                }
                
                worker.ReportProgress(ODBPart, ProgressStatus.FinishODB);
                
                worker.ReportProgress(41, ProgressStatus.StartSettings);//41
                
                this.simulator.GenerateScriptFile();
                
                worker.ReportProgress(SolverPart, ProgressStatus.FinishSettings);
                
                worker.ReportProgress(51, ProgressStatus.StartSolver);//51
                
                // Blocks this worker until the solver returns; meanwhile the timer worker supplies
                // the interim solver percentages 51 to 97.
                this.simulator.RunSolver(false);
                
                worker.ReportProgress(100, ProgressStatus.FinishSolver);
            }
        }


        /// <summary>
        /// SimulatorWorker_ProgressChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimulatorWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.simulator != null)
            {
                // Storing the percentage and status here is how the timer worker learns the
                // current phase. For example, StartSolver at 51 makes the timer count 51, 52 and
                // so on up to 97.
                this.currentProgress = e.ProgressPercentage;

                this.status = (ProgressStatus)e.UserState;

                switch (status)
                {
                    case ProgressStatus.StartODB:
                    case ProgressStatus.FinishODB:
                        this.simulator.NotifySimulateProgressChanged(SimulationConstants.GenerateODBMessage, status, e.ProgressPercentage);
                        break;

                    case ProgressStatus.StartSettings:
                    case ProgressStatus.FinishSettings:
                        this.simulator.NotifySimulateProgressChanged(SimulationConstants.GenerateSettingsMessage, status, e.ProgressPercentage);
                        break;

                    case ProgressStatus.StartSolver:
                        this.simulator.NotifySimulateProgressChanged(SimulationConstants.RunSolverMessage, status, e.ProgressPercentage);
                        break;

                    case ProgressStatus.FinishSolver:
                        // The finish report carries no message; the timer loop ends once it sees
                        // FinishSolver.
                        this.simulator.NotifySimulateProgressChanged("", status, e.ProgressPercentage);
                        break;
                }
            }
        }


        /// <summary>
        /// An error thrown inside the worker stops the timer worker and ends the run as failed with
        /// its message.
        /// </summary>
        private void SimulatorWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only an error is handled here; a normal or cancelled completion sends nothing.
            if (e.Error != null && this.simulator != null)
            {
                // Stopping the timer keeps interim reports from following the failure report.
                this.timerWorker.CancelAsync();
                this.simulator.NotifySimulateProgressChanged(e.Error.Message, ProgressStatus.EndFailed, 100);
            }
        }


        /// <summary>
        /// TimerWorker_DoWork
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // Starts at 1 so the first ODB report matches the real start report at 1. Count never
            // goes down, so each phase's counting runs at most once.
            int count = 1;

            // The loop ends on a finishing status or on cancellation. Any other status, and a phase
            // already counted to its end, waits in 50 ms steps.
            while (this.status != ProgressStatus.FinishSolver && this.status != ProgressStatus.EndFailed && this.status != ProgressStatus.EndSuccessfullly)
            {
                if (this.status == ProgressStatus.StartODB && count < ODBPart)
                {
                    // Counts on from the last real report up to 39, one step per 50 ms, once.
                    count = System.Math.Max(count, this.currentProgress);

                    for (; count < ODBPart; count++)
                    {
                        worker.ReportProgress(count, this.status);

                        System.Threading.Thread.Sleep(SolverPart);

                        if (worker.CancellationPending)
                        {
                            return;
                        }
                    }
                }
                else if (this.status == ProgressStatus.StartSolver && count < 98)
                { 
                    // Counts on from the solver's start report up to 97, so the real finish report
                    // supplies 100.
                    count = System.Math.Max(count, this.currentProgress);
                    for (; count < 98; count++)
                    {
                        worker.ReportProgress(count, this.status);

                        if (worker.CancellationPending)
                        {
                            return;
                        }

                        System.Threading.Thread.Sleep(SolverPart);
                    }
                }
                else
                {
                    if (worker.CancellationPending)
                    {
                        return;
                    }
                    System.Threading.Thread.Sleep(SolverPart);
                }
            }
        }


        /// <summary>
        /// TimerWorker_ProgressChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Forwards the interim percentage with the status currently stored, not the one passed
            // with the report.
            this.simulator.NotifySimulateProgressChanged("", this.status, e.ProgressPercentage);
        }


        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            // Resetting the shared fields before the workers start keeps the timer loop from
            // ending at once on a finishing status left from a previous run.
            this.currentProgress = 0;

            this.status = ProgressStatus.StartODB;

            if (!this.simulatorWorker.IsBusy)
            {
                // PreProcess runs on the calling thread and completes before the background work
                // starts.
                this.simulator.PreProcess();

                this.simulatorWorker.RunWorkerAsync();
            }

            if (!this.timerWorker.IsBusy)
            {
                this.timerWorker.RunWorkerAsync();
            }
        }


        /// <summary>
        /// cancel 
        /// </summary>
        public void Cancel()
        {
            if (this.timerWorker.IsBusy)
            {
                this.timerWorker.CancelAsync();

                // Ends every running process with this name; this happens only while the timer
                // worker is still busy.
                Process[] myproc = Process.GetProcessesByName("melnotro_plugin_AMD64");
                foreach (Process p in myproc)
                {
                    p.Kill();
                }
            }

            if (this.simulatorWorker.IsBusy)
            {
                this.simulatorWorker.CancelAsync();

                // During ODB generation the worker cannot see the cancellation until
                // GenerateODBFile returns, so the user is told the stop will be delayed.
                if (this.status == ProgressStatus.StartODB)
                {
                    MessageBox.Show("It's generating ODB++ files, Once it's finished the simulation will be cancelled.");
                }
            }

            // The run is reported as cancelled and failed at 100 even if neither worker was busy.
            this.simulator.NotifySimulateProgressChanged(SimulationConstants.RunCancelledMessage, ProgressStatus.EndFailed, 100);
        }


        /// <summary>
        /// Whether the simulator is running
        /// </summary>
        /// <returns></returns>
        public bool IsRunning()
        {
            // True while either worker is busy, so the object still counts as running after the
            // simulation worker completes, until the timer loop exits.
            return this.simulatorWorker.IsBusy || this.timerWorker.IsBusy;
        }
    }
}
