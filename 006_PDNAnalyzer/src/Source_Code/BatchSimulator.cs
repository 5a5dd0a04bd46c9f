/*
 * Runs a set of simulation setups against one board, one after another, on a background worker,
 * and keeps each setup's result on a batch item. ImportConfigs and ReloadItems build a
 * SimulatorManager per setup file over the shared board and subscribe to its progress events. Run
 * starts the worker, whose loop checks each enabled item, reports a "Running" state and runs its
 * simulator. The ProgressChanged handler copies the reported state onto the item, and the
 * simulator's own events write the final message, mesh and CSV paths. Property changes of the
 * batch model are raised again under the same name, so bindings on this class see them.
 */
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace PDNAnalyzer.Source_Code
{
    public class BatchSimulator : BaseNotifyPropertyChanged
    {
        private string boardPath;
        /// <summary>
        /// Fetched once in the constructor, and every simulator created by import or reload is
        /// built over this same board.
        /// </summary>
        private PCB.IPCB_Board board;
        private BatchProcessModel batchModel;
        /// <summary>
        /// Reports progress and supports cancellation. Its ProgressChanged and RunWorkerCompleted
        /// events go through the synchronization context captured by RunWorkerAsync, so in a UI
        /// application they arrive on the UI thread.
        /// </summary>
        private BackgroundWorker batchRunner;
        /// <summary>
        /// Written by the worker loop just before an item runs and cleared by Run, so Cancel can
        /// stop the solver of the item in progress.
        /// </summary>
        private BatchItemModel currentRunningItem;
        public event RunWorkerCompletedEventHandler BatchSimulatorCompleted;
        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// GetBoard reads the boardPath field, so the field has to be set first. The result folder
        /// is placed beside the board file, for example "C:\proj\a.PcbDoc" gives
        /// "C:\proj\PDNAnalyzer_BatchResults".
        /// </summary>
        public BatchSimulator(string boardPath)
        {
            this.boardPath = boardPath;
            this.batchModel = new BatchProcessModel();
            this.board = GetBoard();
            this.batchRunner = new BackgroundWorker();
            this.batchRunner.WorkerReportsProgress = true;
            this.batchRunner.WorkerSupportsCancellation = true;
            this.batchRunner.DoWork += new DoWorkEventHandler(this.BatchRunner_DoWork);
            this.batchRunner.ProgressChanged += new ProgressChangedEventHandler(this.BatchRunner_ProgressChanged);
            this.batchRunner.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BatchRunner_RunWorkerCompleted);
            this.batchModel.PropertyChanged += new PropertyChangedEventHandler(this.BatchModel_PropertyChanged);
            this.batchModel.ResultFolder = Path.Combine(Path.GetDirectoryName(boardPath), "PDNAnalyzer_BatchResults");
        }
        #region Event Handler Methods
        private void BatchRunner_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (BatchSimulatorCompleted != null)
            {
                BatchSimulatorCompleted(this, e);
            }
        }

        /// <summary>
        /// Forwards the model's change under the same property name, so this class can stand in for
        /// the model in bindings.
        /// </summary>
        void BatchModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
        #endregion
        private PCB.IPCB_Board GetBoard()
        {
            return PCB.IPCB_ServerInterfaceHelper.GetPCBBoardByPath(PCB.GlobalVars.PCBServer, this.boardPath);
        }

        /// <summary>
        /// Carries an item's new state from the worker thread to the ProgressChanged handler, so
        /// the item's fields are set there and not inside the loop.
        /// </summary>
        private class ProgressState
        {
            public BatchItemModel BatchItem { get; set; }
            public string ResultString { get; set; }
            public string CsvFile { get; set; }
            public string Message { get; set; }
            public bool IsValidSimulator { get; set; }
        }
        /// <summary>
        /// Applies the reported state to its batch item and forwards the progress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchRunner_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Skipped items report without a state, so only the percentage is forwarded for them.
            var state = e.UserState as ProgressState;
            if (state != null)
            {
                // A valid item shows "Running" and an empty CSV path, which clears any earlier
                // result. An invalid item shows the validation message instead.
                if (state.IsValidSimulator)
                {
                    state.BatchItem.ResultString = state.ResultString;
                    state.BatchItem.CsvFile = state.CsvFile;
                }
                else
                {
                    state.BatchItem.ResultString = state.Message;
                }
            }

            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }
        }

        /// <summary>
        /// Runs every enabled batch item in turn and reports its state through the background worker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchRunner_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each item, skipped or not, reports once, so the last one reaches 100. For example,
            // with 4 items the third reports 3 * 100.0 / 4 = 75. An empty list never enters the
            // loop, so the division by zero never runs.
            double progressPercent = 0;
            int currentIndex = 0;
            int totalCount = this.batchModel.BatchItemModels.Count;
            foreach (var batchItemModel in this.batchModel.BatchItemModels)
            {
                currentIndex++;
                progressPercent = (currentIndex * 100.0) / totalCount;
                // Cancellation is only seen between items. A solver already running is stopped by
                // Cancel through CancelSolver.
                if (this.batchRunner.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (!batchItemModel.Enabled || batchItemModel.Simulator == null)
                {
                    this.batchRunner.ReportProgress(Convert.ToInt32(progressPercent));
                    continue;
                }

                var message = "";
                var progressState = new ProgressState();
                progressState.BatchItem = batchItemModel;

                // The validation fills message by ref. The same text becomes the item's result
                // through the ProgressChanged handler.
                if (!batchItemModel.IsValidSimulator(ref message))
                {
                    progressState.IsValidSimulator = false;
                    progressState.ResultString = message;
                    progressState.Message = message;
                    this.batchRunner.ReportProgress(Convert.ToInt32(progressPercent), progressState);
                    continue;
                }
                // Set before the "Running" report so that a cancel from here on reaches this
                // item's solver.
                this.currentRunningItem = batchItemModel;
                progressState.Message = message;
                progressState.IsValidSimulator = true;
                progressState.ResultString = "Running";
                progressState.CsvFile = "";
                this.batchRunner.ReportProgress(Convert.ToInt32(progressPercent), progressState);
                batchItemModel.Simulator.RunInBatch = true;
                // The working directory is set again on each run because ResultOutputFolder may
                // have changed since the item was imported.
                var outputBaseFolder = Path.Combine(this.batchModel.ResultFolder, batchItemModel.ConfigFileName + "\\");
                batchItemModel.Simulator.SetWorkingDirectory(outputBaseFolder);
                batchItemModel.Simulator.Run(true);
            }
        }

        /// <summary>
        /// RunWorkerAsync throws if the worker is still busy, so callers check IsBusy first.
        /// </summary>
        public void Run()
        {
            this.currentRunningItem = null;
            this.batchRunner.RunWorkerAsync();
        }

        /// <summary>
        /// Does nothing when no run is active. Otherwise it sets the flag the loop checks between
        /// items and also stops the current solver.
        /// </summary>
        public void Cancel()
        {
            if (this.batchRunner.IsBusy)
            {
                this.batchRunner.CancelAsync();
                if (this.currentRunningItem != null)
                {
                    // This text is shown at once and is replaced by the cancel's message when the
                    // solver stops.
                    this.currentRunningItem.ResultString = "Cancelling";
                    this.currentRunningItem.Simulator.CancelSolver();
                }
            }
        }

        public bool IsBusy()
        {
            return this.batchRunner.IsBusy;
        }


        /// <summary>
        /// Reads the flag that CancelAsync in Cancel sets.
        /// </summary>
        public bool IsCancelling()
        {
            return this.batchRunner.CancellationPending;
        }
        /// <summary>
        /// Shows the wait cursor while setup files are loaded, and EndHourGlass puts the default
        /// cursor back.
        /// </summary>
        private void BeginHourGlass()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        private void EndHourGlass()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Setup paths already in the list are skipped by exact path match. A file that
        /// LoadFromTemplate rejects adds no item and shows no message.
        /// </summary>
        public void ImportConfigs()
        {
            var refreshBindingList = false;
            foreach (var config in LoadSaveConfig.LoadConfigs())
            {
                if (this.batchModel.BatchItemModels.Exists(x => x.ConfigFilePath == config))
                    continue;
                // An exception skips only this setup file, with its message, and the remaining files
                // still import.
                try
                {
                    this.BeginHourGlass();
                    var simulator = new SimulatorManager(this.board);
                    if (simulator.LoadFromTemplate(config))
                    {
                        var batchItemModel = new BatchItemModel();
                        batchItemModel.Enabled = true;
                        batchItemModel.ConfigFilePath = config;
                        batchItemModel.Simulator = simulator;
                        var outputBaseFolder = Path.Combine(this.batchModel.ResultFolder, batchItemModel.ConfigFileName + @"\");
                        batchItemModel.Simulator.SetWorkingDirectory(outputBaseFolder);
                        batchItemModel.Simulator.SimulationProgressChanged += Simulator_SimulationProgressChanged;
                        this.batchModel.BatchItemModels.Add(batchItemModel);
                        refreshBindingList = true;
                        var cache = simulator.GetCurrentODBCache();
                        // When the cached checksum matches the file's current MD5, the earlier
                        // mesh, CSV and result are shown without running again.
                        if (cache != null && cache.ConfigCheckSum == DXP.Utils.GetFileMD5Hash(config))
                        {
                            batchItemModel.MeshFile = cache.MeshFile;
                            batchItemModel.CsvFile = cache.CsvFile;
                            batchItemModel.ResultString = cache.ResultString;
                        }
                    }
                    // The cursor is restored on both the normal and the exception path.
                    this.EndHourGlass();
                }
                catch (Exception ex)
                {
                    this.EndHourGlass();
                    DXP.Utils.ShowError(ex.Message, "");
                }
            }
            // Raised once, and only when at least one item was added.
            if (refreshBindingList)
            {
                RaisePropertyChanged("BatchItemModels");
            }
        }

        /// <summary>
        /// Only items whose cache exists and whose stored checksum differs from the setup file's
        /// current MD5 get a new simulator. If LoadFromTemplate fails, the item keeps its old
        /// simulator and results.
        /// </summary>
        public void ReloadItems(IEnumerable<BatchItemModel> items)
        {
            foreach (var item in items)
            {
                this.BeginHourGlass();
                var cache = item.Simulator.GetCurrentODBCache();
                if (cache != null)
                {
                    var checkSum = DXP.Utils.GetFileMD5Hash(item.ConfigFilePath);
                    if (cache.ConfigCheckSum != checkSum)
                    {
                        var simulator = new SimulatorManager(this.board);
                        if (simulator.LoadFromTemplate(item.ConfigFilePath))
                        {
                            item.Simulator = simulator;
                            var outputBaseFolder = Path.Combine(this.batchModel.ResultFolder, item.ConfigFileName + @"\");
                            item.Simulator.SetWorkingDirectory(outputBaseFolder);
                            item.Simulator.SimulationProgressChanged += Simulator_SimulationProgressChanged;
                            // The old results belong to the previous setup, so they are cleared.
                            item.MeshFile = "";
                            item.CsvFile = "";
                            item.ResultString = "";
                        }
                    }
                }
                this.EndHourGlass();
            }
            RaisePropertyChanged("BatchItemModels");
        }

        /// <summary>
        /// Finds the item by simulator reference. An event from a simulator that is no longer on
        /// any item, for example after a removal or a reload, is ignored.
        /// </summary>
        private void Simulator_SimulationProgressChanged(object sender, SimulationProgressChangedEventArgs e)
        {
            var simulator = sender as SimulatorManager;
            var batchItemModel = this.batchModel.BatchItemModels.Find(x => x.Simulator == simulator);
            if (batchItemModel == null)
                return;
            // Both end statuses copy the message and output paths. Cancelled copies only the
            // message, which replaces "Cancelling". Other statuses change nothing.
            if (e.Status == ProgressStatus.EndFailed || e.Status == ProgressStatus.EndSuccessfullly)
            {
                batchItemModel.ResultString = e.Message;
                batchItemModel.MeshFile = simulator.MeshFile;
                batchItemModel.CsvFile = simulator.CsvFile;
            }
            else if (e.Status == ProgressStatus.Cancelled)
            {
                batchItemModel.ResultString = e.Message;
            }
        }

        /// <summary>
        /// The change is raised so that bindings read BatchItemModels again and get a fresh
        /// wrapper.
        /// </summary>
        public void ClearBatchItems()
        {
            this.batchModel.BatchItemModels.Clear();
            RaisePropertyChanged("BatchItemModels");
        }

        public void RemoveBatchItems(IEnumerable<BatchItemModel> items)
        {
            foreach (var item in items)
            {
                this.batchModel.BatchItemModels.Remove(item);
            }
            RaisePropertyChanged("BatchItemModels");
        }

        public string ResultOutputFolder
        {
            get
            {
                return this.batchModel.ResultFolder;
            }
            set
            {
                this.batchModel.ResultFolder = value;
            }
        }

        /// <summary>
        /// Each read wraps the model's list in a new BindingList, so edits made through it reach
        /// the model's list. List-change events from one wrapper do not reach another wrapper,
        /// which is why a refresh relies on the "BatchItemModels" notification.
        /// </summary>
        public BindingList<BatchItemModel> BatchItemModels
        {
            get
            {
                return new BindingList<BatchItemModel>(this.batchModel.BatchItemModels);
            }
        }

        /// <summary>
        /// An item with no simulator counts as not running.
        /// </summary>
        private bool IsAnySimulatorRunning()
        {
            return this.batchModel.BatchItemModels.Any(x => x.Simulator != null && x.Simulator.IsRunningSimulation);
        }
    }
}
