/*
 * Holds the output job configuration and moves it to and from DXP parameter strings through the
 * shared CParameterList.
 */
using System.Runtime.InteropServices;
using CSharpPlugin;
using DXP;
using PCB;


namespace Melnotro.Ansys.Exporter
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class OutputJobSettings
    {
        private const string MeasurementSystemParameterName = "MeasurementSystem";
        private const string FloatingPointPrecisionParameterName = "FloatingPointPrecision";
        
        public OutputJobSettings()
        {
            Configuration = Configuration.Defaults;
        }

        public Configuration Configuration { get; set; }

        public void ResetToDefaults()
        {
            Configuration = Configuration.Defaults;
        }

        public void ExportToParameters(out string parameters)
        {
            // Clearing first keeps earlier parameters out of the result. Only the Record entry is
            // written, so the exported string holds no configuration values.
            CParameterList.ClearAllParameters();
            CParameterList.SetStateAddParameter("Record", "AnsysExporter");

            parameters = CParameterList.GetState();
        }

        public void ImportFromParameters(string parameters)
        {
            CParameterList.ClearAllParameters();
            CParameterList.SetState(parameters);

            // After loading the string, Configuration is replaced by a new Configuration instance,
            // not one read from parameters.
            Configuration = new Configuration();
        }
    }
}
