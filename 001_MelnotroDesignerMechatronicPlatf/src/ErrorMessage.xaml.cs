/*
 * Code-behind for a message dialog with a details area that can be shown or hidden. The OK button
 * closes the dialog with a true result. The details button switches between showing the details
 * text and collapsing it, resizing the content grid's rows to match.
 */
using Melnotro.Controls.Wpf;
using System.Windows;

namespace Melnotro.Designer.Mechatronic.Platform.WpfViews
{
    /// <summary>
    /// Interaction logic for ErrorMessage.xaml
    /// </summary>
    public partial class ErrorMessage : Melnotro.Controls.Wpf.Window
    {
        public ErrorMessage()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }

        private void DetailsButton_Click(object sender, RoutedEventArgs e)
        {
            if (DetailsTextBlock.Visibility == Visibility.Collapsed)
            {
                DetailsTextBlock.Visibility = Visibility.Visible;
                DetailsButton.Content = "Hide details";
                // The expanded layout splits the free space 1:2 between row 0 and row 2, and row 1
                // takes only the height its content needs.
                ContentGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                ContentGrid.RowDefinitions[1].Height = GridLength.Auto;
                ContentGrid.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);
            }
            else
            {
                // Only rows 1 and 2 are zeroed, so row 0 keeps its current height and takes the
                // freed space.
                ContentGrid.RowDefinitions[1].Height = new GridLength(0);
                ContentGrid.RowDefinitions[2].Height = new GridLength(0);
                DetailsTextBlock.Visibility = Visibility.Collapsed;
                DetailsButton.Content = "Show details";
            }
        }
    }
}
