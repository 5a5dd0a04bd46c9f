/*
 * Connects a batch-simulation panel to whichever PCB board is currently focused. Each board gets
 * its own BatchSimulator, kept in a dictionary and created the first time it is needed. The view's
 * public properties and commands all pass through to the current board's simulator. The
 * simulator's progress, completion and property events are re-raised as PropertyChanged from this
 * view, so the panel only has to listen to one source. Document notifications change the current
 * board or disable the panel, but only while no batch is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using PDNAnalyzer.AD;

using PDNAnalyzer.Data;
using PDNAnalyzer.Common;


namespace PDNAnalyzer.Source_Code
{
    /// <summary>
    /// AutoDispatch exposes the class to COM through a late-bound IDispatch interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class BatchProcessView : DXP.ServerPanelView, INotifyPropertyChanged
    {
        /// <summary>
        /// This is the key into batchSimulators, so replacing it changes which simulator every
        /// property and command uses.
        /// </summary>
        PCB.IPCB_Board currentBoard;
        /// <summary>
        /// The view only ever adds entries here, so a simulator and its batch items stay available
        /// after the focus moves to another board.
        /// </summary>
        Dictionary<PCB.IPCB_Board, BatchSimulator> batchSimulators;
        BatchProcessPanel form;

        public event PropertyChangedEventHandler PropertyChanged;

        public BatchProcessView(DXP.ServerPanelForm argForm, string argViewName, string argCaption)
                         : base(argForm, argViewName, argCaption)
        {
            // The form must be a BatchProcessPanel, because the "as" cast yields null for any
            // other type and the form accesses below would then throw.
            form = argForm as BatchProcessPanel;

            AD.ADManager adManager = new AD.ADManager();
            currentBoard = adManager.GetCurrentBoard();
            
            batchSimulators = new Dictionary<PCB.IPCB_Board, BatchSimulator>();

            // Without a current board the panel waits disabled until a board is focused.
            form.Enabled = currentBoard != null;
            // The panel receives this view as its data source before any simulator exists.
            form.ViewModel = this;
        }

        /// <summary>
        /// Each board gets one simulator, created on first access and kept for the life of the
        /// view, so batches on several boards can coexist. Its events are subscribed only at
        /// creation, so they are never attached twice. currentBoard must be non-null here, because
        /// a Dictionary throws on a null key; without one the panel is disabled and does not read it.
        /// </summary>
        public BatchSimulator CurretBatchSimulator
        {
            get
            {
                if (!batchSimulators.ContainsKey(this.currentBoard))
                {
                    batchSimulators.Add(currentBoard, new BatchSimulator(currentBoard.GetState_FileName()));
                    batchSimulators[currentBoard].PropertyChanged += BatchProcessView_PropertyChanged;
                    batchSimulators[currentBoard].BatchSimulatorCompleted += BatchProcessView_BatchSimulatorCompleted;
                    batchSimulators[currentBoard].ProgressChanged += BatchProcessView_ProgressChanged;
                }

                return batchSimulators[currentBoard];
            }
        }

        /// <summary>
        /// Progress is set before the event is raised, so a listener that reads it in the handler
        /// sees the new percentage.
        /// </summary>
        void BatchProcessView_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
            this.RaisePropertyChanged("Progress");            
        }

        /// <summary>
        /// Progress is not changed here, so listeners re-reading it after completion get the last
        /// reported percentage.
        /// </summary>
        void BatchProcessView_BatchSimulatorCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.RaisePropertyChanged("Progress");
        }

        /// <summary>
        /// The simulator's property names are passed on unchanged, but the sender becomes this
        /// view.
        /// </summary>
        void BatchProcessView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// The percentage the running batch last reported.
        /// </summary>
        public int Progress { get; private set; }

        /// <summary>
        /// Reading or writing the folder creates the current board's simulator if it does not exist
        /// yet, and after a board switch it shows that board's folder.
        /// </summary>
        public string ResultOutputFolder
        {
            get
            {
                return CurretBatchSimulator.ResultOutputFolder;
            }
            set
            {
                CurretBatchSimulator.ResultOutputFolder = value;
            }
        }
        
        public BindingList<BatchItemModel> BatchItemModels
        {
            get
            {
                return CurretBatchSimulator.BatchItemModels;
            }
        }        

        protected override void ShowImpl()
        {
            base.ShowImpl();
        }
        
        internal void ImportConfigs()
        {
            CurretBatchSimulator.ImportConfigs();
        }

        internal void ClearBatchItems()
        {
            CurretBatchSimulator.ClearBatchItems();
        }
        
        internal void Run()
        {            
            CurretBatchSimulator.Run();
        }

        /// <summary>
        /// Only Cancel catches errors, showing the message in a message box; the other commands let
        /// exceptions propagate.
        /// </summary>
        internal void Cancel()
        {
            try
            {
                CurretBatchSimulator.Cancel();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// For example, a simulator that is busy and already cancelling gives false for both
        /// IsAbleToRun and IsAbleToCancel.
        /// </summary>
        public bool IsAbleToRun
        {
            get
            {
                return (!CurretBatchSimulator.IsBusy());
            }
        }

        public bool IsAbleToCancel
        {
            get
            {
                return (CurretBatchSimulator.IsBusy() && !CurretBatchSimulator.IsCancelling());
            }
        }

        public bool IsCurretBatchSimulatorBusy
        {
            get
            {
                // This is the only property that checks for a null board first; the short-circuit
                // avoids a dictionary lookup with a null key, which lets ReceiveNotificationImpl
                // call it before any board is set.
                return (currentBoard != null && CurretBatchSimulator.IsBusy());
            }
        }

        public bool IsCurrentBatchCancelling
        {
            get
            { 
                return(CurretBatchSimulator.IsCancelling());
            }
        }

        /// <summary>
        /// A null name produces PropertyChangedEventArgs with no property name, which by
        /// INotifyPropertyChanged convention means all properties may have changed.
        /// </summary>
        private void RaisePropertyChanged(string caller = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
            }
        }

        internal void ViewResult(BatchItemModel item)
        {
            // Both the result file flag and an attached simulator are required; if either is
            // missing, an error is shown instead.
            if(item.ResultFileExisted && item.Simulator != null)
            {
                string docPath;
                IADManager adManager = new ADManager();
                DXP.IServerDocument serverDoc;

                // The document is found through the item's own simulator board, which may not be
                // the current board.
                docPath = item.Simulator.Board.GetState_FileName();

                serverDoc = adManager.GetDocumentByPath(docPath);

                // Both panels are shown bound to this simulator before the mesh and CSV are loaded
                // into it.
                Commands.ShowMainAndResultPanel(serverDoc, item.Simulator);
                
                item.Simulator.LoadMeshFromFile(item.MeshFile, true);
                item.Simulator.LoadCSVFile(item.CsvFile);
            }
            else
            {
                DXP.Utils.ShowError("No result files to load.", "");
            }
        }

        protected override void ReceiveNotificationImpl(DXP.INotification argNotification)
        {
            // While the current batch runs, every notification is dropped, so the current board
            // cannot change mid-run and the enabled state is not updated for documents closed
            // during that time.
            if (IsCurretBatchSimulatorBusy)
            {
                return;
            }

            if(argNotification == null)
            {
                return;
            }

            string notificationType;
            int notificationCode;
            DXP.IDataForDocumentNotification notificationData;
            DXP.IServerDocument serverDoc;

            notificationType = argNotification.GetNotificationType();
            notificationCode = argNotification.GetNotificationCode();

            // Only this notification type is handled: code 3 rebinds the view to the document and
            // code 19 goes to HandleDocumentClosed, while all other codes are ignored.
            if (notificationType == "melnotro.dxp.document" )
            {
                notificationData = argNotification.GetNotificationData() as DXP.IDataForDocumentNotification;

                if (notificationData == null)
                {
                    return;
                }

                if (notificationCode == 3)
                {
                    serverDoc = DXP.IDataForDocumentNotificationHelper.GetServerDocument(notificationData);

                    this.SetState_FromServerDocument(serverDoc);
                } 
                else if(notificationCode == 19)
                {
                    serverDoc = DXP.IDataForDocumentNotificationHelper.GetServerDocument(notificationData);
                    
                    HandleDocumentClosed(serverDoc);
                }
            }
        }

        /// <summary>
        /// Only PCB documents (case-insensitive kind) rebind the view, and dummy files or boards
        /// that fail to load leave the current board as it was. The new board's simulator is
        /// created lazily when a property is next read.
        /// </summary>
        internal void SetState_FromServerDocument(DXP.IServerDocument serverDoc, SimulatorManager simulator = null)
        {
            string docKind;
            /// PCB objects
            PCB.IPCB_Board board;

            docKind = serverDoc.GetKind();

            if (string.Equals(docKind, "PCB", System.StringComparison.OrdinalIgnoreCase))
            {
                //Exclude Dummy PCB
                if (serverDoc.GetFileName().Contains(PDNAnalyzer.Common.ConstValue.DummyFileName))
                    return;

                board = PCB.IPCB_ServerInterfaceHelper.LoadPCBBoardByPath(PCB.GlobalVars.PCBServer, serverDoc.GetFileName());

                if (board == null)
                    return;

                form.Enabled = true;
                currentBoard = board;
                // Listeners get "CurrentBoard" and re-read the view's properties, which now
                // resolve through the new board.
                this.RaisePropertyChanged("CurrentBoard");
            }
        }

        /// <summary>
        /// Closing a PCB disables the panel only when the current project has no PCB document left;
        /// currentBoard itself is kept.
        /// </summary>
        internal void HandleDocumentClosed(DXP.IServerDocument serverDoc)
        {
            DXP.IServerDocument doc;
            string docKind;

            if (serverDoc == null)
                return;

            docKind = serverDoc.GetKind();

            if (string.Equals(docKind, "PCB", System.StringComparison.OrdinalIgnoreCase))
            {
                doc = Commands.MainPanelView.GetPcbDocumentFromCurrentProject();
                form.Enabled = (doc != null);
            }
        }

        /// <summary>
        /// Removal and reload act only on the current board's simulator, so the items should come
        /// from its BatchItemModels.
        /// </summary>
        internal void RemoveItems(IEnumerable<BatchItemModel> items)
        {
            CurretBatchSimulator.RemoveBatchItems(items);
        }

        internal void ReloadItems(IEnumerable<BatchItemModel> items)
        {
            CurretBatchSimulator.ReloadItems(items);
        }
    }
}
