namespace PDNAnalyzer.Data
{
    /// <summary>
    /// One remote source reference: its name, voltage, impedance, net and maker.
    /// </summary>
    public class RemoteSourceDataModel
    {
        public string Source { get; set; }
        public double MinDCVoltage { get; set; }
        public double MinDCSourceImpedance { get; set; }
        public string Net { get; set; }
        public bool Processed { get; set; }
        public int Connections { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturerP { get; set; }
        public virtual double MaxDCCurrent { get; set; }
    }
}
