using System.IO;

namespace PDNAnalyzer.ResourceTrans
{
    public class CopperMaterial
    {
        public string Name { get; set; }
        public double Conductiviy { get; set; }
        public double BaseTemperature { get; set; }
        public double Coefficient { get; set; }
    }

    /// <summary>
    /// The data files shipped inside the plug-in.
    /// </summary>
    static class Res
    {
        /// <summary>
        /// CopperMaterials.txt: one line per material, tab-separated name, conductivity (S/m), base
        /// temperature (°C) and temperature coefficient (1/°C).
        /// </summary>
        public static byte[] CopperMaterials
        {
            get
            {
                using (Stream stream = typeof(Res).Assembly.GetManifestResourceStream("PDNAnalyzer.ResourceTrans.CopperMaterials.txt"))
                using (MemoryStream bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// The messages the dialogs show.
    /// </summary>
    static class Msg
    {
        public const string BaseT_Error = "The base temperature is not a valid number.";
        public const string WorkT_Error = "The working temperature is not a valid number.";
        public const string Copper_Error = "The conductivity is not a valid number.";
        public const string Coefficient_Error = "The temperature coefficient is not a valid number.";
        public const string Suggestion = "Suggestion";
    }
}
