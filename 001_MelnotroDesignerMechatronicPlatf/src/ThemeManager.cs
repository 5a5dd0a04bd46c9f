/*
 * Sets the control library's theme manager to its "Dark" layout through a single static Initialize
 * call.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Melnotro.Controls.Wpf;

namespace Melnotro.Designer.Mechatronic.Platform.WpfViews
{
    public class ThemeManager
    {
        public static void Initialize()
        {
            Melnotro.Controls.Wpf.Themes.ThemeManager.LayoutId = "Dark";
        }
    }
}
