using System;
using System.Globalization;

namespace PDNAnalyzer.ResourceTrans
{
    /// <summary>
    /// The plug-in's settings, kept in the host's options store under the plug-in's name, section
    /// "Settings"; each value is stored as soon as it is set. A value never stored reads as 0 or
    /// false.
    /// </summary>
    class Settings
    {
        private const string ServerName = "PDNAnalyzer";
        private const string Section = "Settings";
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// Whether the guessed values apply to every component with the same reference.
        /// </summary>
        public bool GuessValueEffectAll
        {
            get
            {
                bool value;
                // The empty fallback does not parse, giving false; a stored "True" or "False"
                // parses regardless of case.
                return bool.TryParse(DXP.Utils.ServerOptionsReader(ServerName).ReadString(Section, "GuessValueEffectAll", ""), out value) && value;
            }
            set { DXP.Utils.ServerOptionsWriter(ServerName).WriteString(Section, "GuessValueEffectAll", value.ToString()); }
        }

        /// <summary>
        /// The ref values are overwritten, not kept: a key that was never stored sets its value to
        /// 0, whatever the caller passed in.
        /// </summary>
        public void GetDefaultLoadSettings(ref double v, ref double i, ref double r) { Read("DefaultLoad", ref v, ref i, ref r); }

        public void GetDefaultSourceSettings(ref double v, ref double i, ref double r) { Read("DefaultSource", ref v, ref i, ref r); }

        public void SetDefaultLoadSettings(double v, double i, double r) { Write("DefaultLoad", v, i, r); }

        public void SetDefaultSourceSettings(double v, double i, double r) { Write("DefaultSource", v, i, r); }

        private static void Read(string name, ref double v, ref double i, ref double r)
        {
            DXP.IOptionsReader reader = DXP.Utils.ServerOptionsReader(ServerName);
            v = ReadDouble(reader, name + "V");
            i = ReadDouble(reader, name + "I");
            r = ReadDouble(reader, name + "R");
        }

        private static double ReadDouble(DXP.IOptionsReader reader, string name)
        {
            double stored;
            return double.TryParse(reader.ReadString(Section, name, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out stored) ? stored : 0;
        }

        private static void Write(string name, double v, double i, double r)
        {
            DXP.IOptionsWriter writer = DXP.Utils.ServerOptionsWriter(ServerName);
            // The "R" format lets a value such as 0.1 parse back to the same double, and the
            // invariant culture keeps the decimal point from becoming a comma.
            writer.WriteString(Section, name + "V", v.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteString(Section, name + "I", i.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteString(Section, name + "R", r.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
