using System.Collections.Generic;

namespace PDNAnalyzer.Data
{
    /// <summary>
    /// A power/reference pin pair of one component and its result: a source sets Voltage between
    /// its pins, a load draws Current through them. The solver sees the pair as one virtual
    /// component named VirtualCompName.
    /// </summary>
    public class CompPinModel
    {
        public CompPinModel(string name, ComponentObject pwrComponent, ComponentObject refComponent, NetObject pwrNet, NetObject refNet)
        {
            Name = name;
            PwrComponent = pwrComponent;
            RefComponent = refComponent;
            PwrNet = pwrNet;
            RefNet = refNet;
        }

        public string Name { get; set; }
        public ComponentObject PwrComponent { get; private set; }
        public ComponentObject RefComponent { get; private set; }
        public NetObject PwrNet { get; private set; }
        public NetObject RefNet { get; private set; }
        public List<PinObject> SelectedPowerPins { get; } = new List<PinObject>();
        public List<PinObject> SelectedRefPins { get; } = new List<PinObject>();
        public string VirtualCompName { get; set; }
        public ResultData ResultData { get; } = new ResultData();

        /// <summary>A source's voltage (V).</summary>
        public double Voltage { get; set; }
        /// <summary>A load's current (A).</summary>
        public double Current { get; set; }
        /// <summary>Pass limits; 0 means no limit: a source's total and per power pin current, a load's lowest voltage.</summary>
        public double MaxCurrent { get; set; }
        public double MaxPinCurrent { get; set; }
        public double MinVoltage { get; set; }

        /// <summary>Sources and loads always reach the solver as a virtual component across their pins.</summary>
        public virtual bool NeedVirtrualComponent() { return true; }
        public virtual bool NeedOffsetVirtualPin() { return true; }
        /// <summary>Only a passive has a value; a source or load has none.</summary>
        public virtual double GetPassiveValue() { return 0; }

        /// <summary>Total current, e.g. "1.46A".</summary>
        public string GetCurrentResultString() { return PDNAnalyzer.Common.StringUtils.ToCurrentString(ResultData.Current); }

        /// <summary>Largest current through one power pin, e.g. "44.0mA/Pin".</summary>
        public string GetPwrPinCurrentResultString() { return PDNAnalyzer.Common.StringUtils.ToCurrentPinString(ResultData.PinMaxCurrent) + "/Pin"; }

        public bool PassSourceSuccessCriteria()
        {
            return ResultData.Inited && (MaxCurrent <= 0 || ResultData.Current <= MaxCurrent)
                && (MaxPinCurrent <= 0 || ResultData.PinMaxCurrent <= MaxPinCurrent);
        }

        public bool PassLoadSuccessCriteria()
        {
            return ResultData.Inited && ResultData.Voltage >= MinVoltage;
        }
    }
}
