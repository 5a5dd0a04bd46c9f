/*
 * Declares a plugin entry point that builds its factory object from a client.
 */
using DXP;
using System.Resources;
using System.Windows.Forms;

namespace CSharpPlugin
{
    public interface IPluginFactory
    {
        object InvokePluginFactory(IClient client);
    }
}
