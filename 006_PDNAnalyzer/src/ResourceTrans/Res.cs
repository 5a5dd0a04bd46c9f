// Declared for the build only: issue 7 (dialogs) gives these their data and messages.
using System;

namespace PDNAnalyzer.ResourceTrans
{
    public class CopperMaterial
    {
        public string Name { get; set; }
        public double Conductiviy { get; set; }
        public double BaseTemperature { get; set; }
        public double Coefficient { get; set; }
    }

    static class Res
    {
        public static byte[] CopperMaterials { get { throw new NotImplementedException(); } }
    }

    static class Msg
    {
        public static string BaseT_Error { get { throw new NotImplementedException(); } }
        public static string WorkT_Error { get { throw new NotImplementedException(); } }
        public static string Copper_Error { get { throw new NotImplementedException(); } }
        public static string Coefficient_Error { get { throw new NotImplementedException(); } }
        public static string Suggestion { get { throw new NotImplementedException(); } }
    }

    class Settings
    {
        public static Settings Default { get { throw new NotImplementedException(); } }
        public bool GuessValueEffectAll { get; set; }
        public void GetDefaultLoadSettings(ref double v, ref double i, ref double r) { throw new NotImplementedException(); }
        public void GetDefaultSourceSettings(ref double v, ref double i, ref double r) { throw new NotImplementedException(); }
        public void SetDefaultLoadSettings(double v, double i, double r) { throw new NotImplementedException(); }
        public void SetDefaultSourceSettings(double v, double i, double r) { throw new NotImplementedException(); }
    }
}

namespace PDNAnalyzer
{
    static class Constants
    {
        public const double StandardTemperature = 20;
        public static string PdnPath { get { throw new NotImplementedException(); } }
    }
}
