/*
 * Delegate for mouse hook handlers; each gets the sender and event args and returns a bool.
 */
using System.Windows.Interop;

namespace PDNAnalyzer.WPF.PickProbe
{
    public delegate bool MouseHookEventHandler(object sender, MouseHookEventArgs e);
}
