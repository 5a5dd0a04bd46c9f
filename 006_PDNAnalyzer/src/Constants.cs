using System.IO;

namespace PDNAnalyzer
{
    static class Constants
    {
        /// <summary>
        /// The temperature (°C) the conductivity dialog's defaults are given at: 5.8e7 S/m and
        /// 0.003862 /°C are copper's values at 20 °C.
        /// </summary>
        public const double StandardTemperature = 20;

        /// <summary>
        /// The plug-in's folder in the host's application data folder; the remote source reference
        /// file is kept there.
        /// </summary>
        public static string PdnPath
        {
            get { return Path.Combine(DXP.GlobalVars.Client.GetClientAPI().SpecialFolder_MelnotroApplicationData(), "PDNAnalyzer"); }
        }
    }
}
