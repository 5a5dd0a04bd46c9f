using System;
using System.Globalization;
using PDNAnalyzer.Source_Code;

namespace PDNAnalyzer.Data
{
    /// <summary>
    /// One row of the voltage/current result CSV, as read: the device, its power and ground pin,
    /// the voltage across them, the drops on the power and ground nets, and the current. The device
    /// is written as its kind and its name, "Vrm:VS_U1"; the kind is a VirtualCompIdType.
    /// </summary>
    public class VoltCurrentItem
    {
        public string DeviceType { get; set; }
        public string PowerPin { get; set; }
        public string GroundPin { get; set; }
        public string Voltage { get; set; }
        public string DropOnPower { get; set; }
        public string DropOnGround { get; set; }
        public string Current { get; set; }

        /// <summary>
        /// The name after the kind, e.g. "VS_U1" of "Vrm:VS_U1"; a device without a kind is all name.
        /// </summary>
        public string GetCompName()
        {
            string device = DeviceType ?? "";
            return device.Substring(device.IndexOf(':') + 1);
        }

        /// <summary>
        /// A source or a VRM supplies power; current sinks and resistors do not.
        /// </summary>
        public bool IsPowerSupply()
        {
            string device = DeviceType ?? "";
            int colon = device.IndexOf(':');
            VirtualCompIdType kind;
            if (colon < 0 || !Enum.TryParse(device.Substring(0, colon), true, out kind))
            {
                return false;
            }

            return kind == VirtualCompIdType.Source || kind == VirtualCompIdType.Vrm;
        }

        public double GetCurrentValue()
        {
            return Convert.ToDouble(Current, CultureInfo.InvariantCulture);
        }

        public double GetVoltageValue()
        {
            return Convert.ToDouble(Voltage, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One pin's result: its component and pin designator, voltage and current.
    /// </summary>
    public class CsvPinResultItem
    {
        public string ComponentDesignator { get; set; }
        public string PinDesignator { get; set; }
        public double Voltage { get; set; }
        public double Current { get; set; }
    }

    public static class CsvFileUtils
    {
        /// <summary>
        /// A single ';' anywhere makes every semicolon a comma, and the file is written back in comma
        /// form; a file without one is left as it is.
        /// </summary>
        public static void ReplaceSemicolonToComma(string csvFilePath)
        {
            string text = System.IO.File.ReadAllText(csvFilePath);
            if (text.IndexOf(';') >= 0)
            {
                System.IO.File.WriteAllText(csvFilePath, text.Replace(';', ','));
            }
        }
    }
}
