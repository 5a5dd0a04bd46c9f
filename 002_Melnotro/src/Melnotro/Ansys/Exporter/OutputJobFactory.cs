/*
 * Creates the COM-visible objects an output job uses and holds the shared module and settings in
 * static properties.
 */
using System.Runtime.InteropServices;
using CSharpPlugin;
using DXP;
using Rectangle = System.Drawing.Rectangle;

namespace Melnotro.Ansys.Exporter
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class OutputJobFactory
    {
        /// <summary>
        /// Set only by Initialize. OutputJobHost.GenerateOutput reads it, so Initialize must run
        /// before any output is generated.
        /// </summary>
        public static GeneratorModule Module { get; private set; }

        public static OutputJobSettings Settings { get; private set; }

        public OutputJobSettings CreateSettings()
        {
            // Each call replaces the static Settings with a fresh default instance.
            Settings = new OutputJobSettings();
            return Settings;
        }

        public void Initialize(IClient client)
        {
            Module = new GeneratorModule(client);
        }

        public OutputJobHost CreateHost()
        {
            return new OutputJobHost();
        }

        public OutputJobConfigurationDialog CreateConfigurationDialog()
        {
            return new OutputJobConfigurationDialog();
        }
    }
}
