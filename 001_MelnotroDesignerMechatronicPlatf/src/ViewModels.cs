/*
 * Two small view models for dialogs. A changes-grid row raises PropertyChanged when Accepted is
 * set, so a bound check box follows it. The progress model raises PropertyChanged for
 * ProcessedCount, and its DoAction event lets the dialog start the work through OnDoAction. The
 * error-dialog model holds plain properties with no notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Melnotro.Designer.Mechatronic.Contracts.Design.Changes
{
    /// <summary>A row of the changes grid: one design change the user may accept.</summary>
    public class DesignChangeItemsViewModel : INotifyPropertyChanged
    {
        private bool _accepted;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Plain auto-property: setting it raises no notification, and the Accepted setter never
        /// reads it.
        /// </summary>
        public bool AcceptForbidden { get; set; }

        public bool Accepted
        {
            get { return _accepted; }
            set
            {
                // The event is raised on every set, even when the value does not change.
                _accepted = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Accepted)));
            }
        }
    }
}

namespace Melnotro.Designer.Mechatronic.UI2.ViewModels
{
    /// <summary>The progress dialog's model: the action it runs and how far that got.</summary>
    public class ProgressVM : INotifyPropertyChanged
    {
        private int _processedCount;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler DoAction;

        /// <summary>
        /// Raises no PropertyChanged, so a view already bound to it does not see later changes.
        /// </summary>
        public int TotalCount { get; set; }

        public int ProcessedCount
        {
            get { return _processedCount; }
            set
            {
                _processedCount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProcessedCount)));
            }
        }

        public void OnDoAction()
        {
            // Does nothing when no handler is attached; handlers run synchronously on the caller's
            // thread.
            DoAction?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The error dialog's model.</summary>
    public class ErrorMessageVM
    {
        public string Caption { get; set; }
        public bool IsSimpleMessage { get; set; }
    }
}
