/*
 * Code-behind for a progress window that runs its view model's action once the window has
 * rendered, and then closes itself. The work is queued on the dispatcher after the first render,
 * so the window appears before the action runs on the UI thread, and a wait cursor is shown
 * meanwhile.
 */
using Melnotro.Controls.Wpf;
using Melnotro.Designer.Mechatronic.UI2.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Melnotro.Designer.Mechatronic.Platform.WpfViews
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : Melnotro.Controls.Wpf.Window
    {
        public Progress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null when DataContext is not a ProgressVM; the action is then skipped and the
        /// window simply closes.
        /// </summary>
        ProgressVM ViewModel
        {
            get { return this.DataContext as ProgressVM; }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                var oldCursor = Cursor;
                Cursor = System.Windows.Input.Cursors.Wait;

                try
                {
                    if (ViewModel != null)
                    {
                        ViewModel.OnDoAction();
                        // Sets the counters to read complete once the action has returned.
                        ViewModel.ProcessedCount = ViewModel.TotalCount;
                    }
                    this.Close();
                }
                finally
                {
                    // Restoring the cursor in finally means an exception from the action does not
                    // leave the wait cursor set.
                    Cursor = oldCursor;
                }
            }));
        }
    }
}
