// Compile-only stand-in for the Melnotro.Controls.Wpf controls and DevExpress.Xpf.Grid.DataControlBase,
// with only what part 001's views use. Part 001 is built here but never run.
using System.Collections;

namespace Melnotro.Controls.Wpf
{
    public class Window : System.Windows.Window
    {
    }

    public class Button : System.Windows.Controls.Button
    {
    }

    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>A panel holding a data grid.</summary>
    public class GridPanel : System.Windows.Controls.ContentControl
    {
        public System.Windows.Controls.Control Grid { get; set; }
    }
}

namespace Melnotro.Controls.Wpf.Themes
{
    public static class ThemeManager
    {
        public static string LayoutId { get; set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    public class DataControlBase : System.Windows.Controls.Control
    {
        public object ItemsSource { get; set; }
        public IList SelectedItems { get; set; }
    }
}
