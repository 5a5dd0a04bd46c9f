/*
 * Hands the host-supplied client to a new GeneratorModule, returned as a plain object, and
 * supplies default Configuration instances.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CSharpPlugin
{
    [ClassInterface(ClassInterfaceType.None)]
    public class PluginFactory : IPluginFactory
    {
        public object InvokePluginFactory(DXP.IClient client)
        {
            return new Melnotro.Ansys.Exporter.GeneratorModule(client);
        }
    }
}

namespace Melnotro.Ansys.Exporter
{
    public class Configuration
    {
        /// <summary>
        /// Each read builds a new instance, so changing one caller's defaults leaves others
        /// untouched.
        /// </summary>
        public static Configuration Defaults { get { return new Configuration(); } }
    }
}
