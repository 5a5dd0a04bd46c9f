/*
 * Shows a batch view model in a WinForms panel and passes the user's edits back into it. Setting
 * ViewModel subscribes to its PropertyChanged. Every change of the view or of any item leads to
 * RefreshFromView, after being marshalled to the UI thread when it is raised elsewhere.
 * RefreshFromView rebuilds or updates the rows, the output folder and the progress, then calls
 * UpdateButtons. The refreshing flag lets the check-box and text-box handlers tell the panel's own
 * writes from the user's, so a refresh never writes back into the view. Each button handler calls
 * into the view, so ViewModel has to be set before a click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PDNAnalyzer.Source_Code
{
    /// <summary>
    /// The batch panel's form: the batch items (enabled box, set-up name, result), the output
    /// folder, the progress and the buttons of the view's actions. It re-reads the view on each of
    /// the view's or an item's property changes, which may come from the batch's worker thread.
    /// </summary>
    public class BatchProcessPanel : DXP.ServerPanelForm
    {
        private readonly ListView itemList = new ListView();
        private readonly TextBox outputFolderBox = new TextBox();
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Button importButton = new Button { Text = "Import" };
        private readonly Button removeButton = new Button { Text = "Remove" };
        private readonly Button reloadButton = new Button { Text = "Reload" };
        private readonly Button clearButton = new Button { Text = "Clear" };
        private readonly Button runButton = new Button { Text = "Run" };
        private readonly Button cancelButton = new Button { Text = "Cancel" };
        private readonly Button viewResultButton = new Button { Text = "View Result" };
        /// <summary>
        /// Items whose PropertyChanged is already hooked; HashSet.Add returns true only the first
        /// time, so each item is subscribed once however often the list is refreshed.
        /// </summary>
        private readonly HashSet<BatchItemModel> watchedItems = new HashSet<BatchItemModel>();
        private BatchProcessView viewModel;
        /// <summary>
        /// True only while RefreshFromView writes into the controls; the ItemChecked and
        /// TextChanged handlers check it so programmatic changes are not sent back to the view.
        /// </summary>
        private bool refreshing;

        public BatchProcessPanel()
        {
            itemList.View = View.Details;
            itemList.CheckBoxes = true;
            itemList.FullRowSelect = true;
            itemList.HideSelection = false;
            itemList.Dock = DockStyle.Fill;
            itemList.Columns.Add("Set-up", 160);
            itemList.Columns.Add("Result", 220);
            // ItemChecked also fires when rows are added or their Checked is set during a refresh;
            // the guard keeps those from overwriting the item's Enabled. Each row's Tag holds its
            // BatchItemModel.
            itemList.ItemChecked += (s, e) =>
            {
                if (!refreshing)
                    ((BatchItemModel)e.Item.Tag).Enabled = e.Item.Checked;
            };
            itemList.SelectedIndexChanged += (s, e) => UpdateButtons();

            var folderPanel = new Panel { Dock = DockStyle.Top, Height = 26 };
            outputFolderBox.Dock = DockStyle.Fill;
            // A refresh that copies the view's folder into the box would otherwise set the same
            // value back on the view.
            outputFolderBox.TextChanged += (s, e) =>
            {
                if (!refreshing && viewModel != null)
                    viewModel.ResultOutputFolder = outputFolderBox.Text;
            };
            folderPanel.Controls.Add(outputFolderBox);
            folderPanel.Controls.Add(new Label { Text = "Output folder", Dock = DockStyle.Left, Width = 80, TextAlign = ContentAlignment.MiddleLeft });

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 62 };
            buttons.Controls.AddRange(new Control[] { importButton, removeButton, reloadButton, clearButton, runButton, cancelButton, viewResultButton });
            importButton.Click += (s, e) => viewModel.ImportConfigs();
            removeButton.Click += (s, e) => viewModel.RemoveItems(SelectedItems());
            reloadButton.Click += (s, e) => viewModel.ReloadItems(SelectedItems());
            clearButton.Click += (s, e) => viewModel.ClearBatchItems();
            // The batch is busy once Run returns, so Run is disabled before its first progress.
            runButton.Click += (s, e) => { viewModel.Run(); UpdateButtons(); };
            cancelButton.Click += (s, e) => viewModel.Cancel();
            // The button is enabled only with a selection (see UpdateButtons), so First has an
            // item to take; with several rows selected, only the first one's result is shown.
            viewResultButton.Click += (s, e) => viewModel.ViewResult(SelectedItems().First());
            progressBar.Dock = DockStyle.Bottom;

            ClientSize = new Size(420, 300);
            Controls.Add(itemList);
            Controls.Add(folderPanel);
            Controls.Add(progressBar);
            Controls.Add(buttons);
        }

        public BatchProcessView ViewModel
        {
            get { return viewModel; }
            set
            {
                // The old view is unhooked first, so its later changes no longer refresh this
                // panel. The setter itself does not refresh; that waits for the panel to be shown
                // or for the next change.
                if (viewModel != null)
                    viewModel.PropertyChanged -= Model_PropertyChanged;
                viewModel = value;
                if (viewModel != null)
                    viewModel.PropertyChanged += Model_PropertyChanged;
            }
        }

        /// <summary>
        /// The view reads the current board's batch, so it is read once the panel is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && viewModel != null)
                RefreshFromView();
        }

        private List<BatchItemModel> SelectedItems()
        {
            return itemList.SelectedItems.Cast<ListViewItem>().Select(i => (BatchItemModel)i.Tag).ToList();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the refresh without blocking the raising thread. Each change
            // queues its own refresh, and each refresh re-reads the whole view.
            if (InvokeRequired)
                BeginInvoke(new Action(RefreshFromView));
            else
                RefreshFromView();
        }

        private void RefreshFromView()
        {
            // Changes that arrive while the panel is disabled are dropped, not replayed; the next
            // change or showing the panel brings it up to date.
            if (viewModel == null || !Enabled)
                return;
            refreshing = true;
            try
            {
                var items = viewModel.BatchItemModels.ToList();
                // The Where with Add is evaluated lazily inside the foreach, so exactly the items
                // not yet in watchedItems get subscribed.
                foreach (var item in items.Where(i => watchedItems.Add(i)))
                    item.PropertyChanged += Model_PropertyChanged;

                // Rows are rebuilt only when the items or their order differ from the rows' tags,
                // so a plain status change keeps the rows and their selection. For example, rows
                // [A,B] against items [A,B] are kept; items [A,B,C] clear them and add three new
                // rows, losing the selection.
                if (!items.SequenceEqual(itemList.Items.Cast<ListViewItem>().Select(i => (BatchItemModel)i.Tag)))
                {
                    itemList.Items.Clear();
                    foreach (var item in items)
                        itemList.Items.Add(new ListViewItem(new[] { "", "" }) { Tag = item });
                }

                foreach (ListViewItem row in itemList.Items)
                {
                    var item = (BatchItemModel)row.Tag;
                    row.Checked = item.Enabled;
                    row.SubItems[0].Text = item.ConfigFileName;
                    row.SubItems[1].Text = item.ResultString ?? "";
                }

                // Comparing first means that a refresh caused by the user's own typing finds the
                // same text and leaves the box alone.
                if (outputFolderBox.Text != viewModel.ResultOutputFolder)
                    outputFolderBox.Text = viewModel.ResultOutputFolder;
                // ProgressBar.Value throws outside 0..100, so the view's value is clamped: 130
                // gives 100 and -5 gives 0.
                progressBar.Value = Math.Max(0, Math.Min(100, viewModel.Progress));
            }
            finally
            {
                refreshing = false;
            }

            // Called after the finally block, so the buttons follow the refreshed state even
            // though UpdateButtons does not use the flag.
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (viewModel == null)
                return;
            // Run, Import and Clear need an idle batch; Remove, Reload and View Result also need a
            // selected row. Cancel follows the view alone.
            var idle = viewModel.IsAbleToRun;
            var selected = itemList.SelectedItems.Count > 0;
            importButton.Enabled = clearButton.Enabled = runButton.Enabled = idle;
            removeButton.Enabled = reloadButton.Enabled = viewResultButton.Enabled = idle && selected;
            cancelButton.Enabled = viewModel.IsAbleToCancel;
        }
    }
}
