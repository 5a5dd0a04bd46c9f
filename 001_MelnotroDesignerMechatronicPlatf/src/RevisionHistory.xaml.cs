/*
 * Code-behind for a user control that only loads its XAML-defined content and has no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Melnotro.Designer.Mechatronic.Platform.WpfViews
{
    /// <summary>
    /// Interaction logic for RevisionHistory.xaml
    /// </summary>
    public partial class RevisionHistory : UserControl
    {
        public RevisionHistory()
        {
            InitializeComponent();
        }
    }
}
