/*
 * Code-behind for a panel whose grid lists design changes; its context-menu handlers mark changes
 * as accepted or not accepted. Check All and Clear All walk the grid's whole bound ItemsSource,
 * while Check Selected and Clear Selected walk only the rows the user has selected. Checking skips
 * any item flagged AcceptForbidden. Clearing ignores that flag and sets Accepted to false on every
 * item it visits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Melnotro.Designer.Mechatronic.Contracts.Design.Changes;
using DevExpress.Xpf.Grid;

namespace Melnotro.Designer.Mechatronic.Platform.WpfViews
{
    /// <summary>
    /// Interaction logic for MelnotroPanel.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Class name need to match panel's name for it to understand which WPF control to show.")]
    public partial class MelnotroPanel : UserControl
    {
        public MelnotroPanel()
        {
            this.InitializeComponent();
        }

        private void MenuItemCheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Reads the grid's bound collection through DataControlBase; when nothing is bound
            // there is nothing to change, so the handler returns.
            var items = (ChangesGrid.Grid as DataControlBase).ItemsSource as IEnumerable;
            if (items == null) return;

            // The foreach casts each element to DesignChangeItemsViewModel, so the bound
            // collection must hold only that type or the cast throws.
            foreach (DesignChangeItemsViewModel item in items)
            {
                // Items that forbid acceptance keep their current Accepted value instead of being
                // forced to true.
                if (!item.AcceptForbidden)
                    item.Accepted = true;
            }
        }

        private void MenuItemClearAll_Click(object sender, RoutedEventArgs e)
        {
            var items = (ChangesGrid.Grid as DataControlBase).ItemsSource as IEnumerable;
            if (items == null) return;

            foreach (DesignChangeItemsViewModel item in items)
            {
                item.Accepted = false;
            }
        }

        private void MenuItemCheckSelected_Click(object sender, RoutedEventArgs e)
        {
            // This uses the same rule as Check All, limited to the grid's current selection; with
            // no selection collection the handler does nothing.
            if ((ChangesGrid.Grid as DataControlBase).SelectedItems == null) return;

            foreach (DesignChangeItemsViewModel item in (ChangesGrid.Grid as DataControlBase).SelectedItems)
            {
                if (!item.AcceptForbidden)
                    item.Accepted = true;
            }
        }

        private void MenuItemClearSelected_Click(object sender, RoutedEventArgs e)
        {
            if ((ChangesGrid.Grid as DataControlBase).SelectedItems == null) return;

            foreach (DesignChangeItemsViewModel item in (ChangesGrid.Grid as DataControlBase).SelectedItems)
            {
                item.Accepted = false;
            }
        }
    }
}
