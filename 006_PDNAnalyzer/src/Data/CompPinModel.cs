// Declared for the build only: issue 5 (simulation) gives these their behaviour.
using System;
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

    /// <summary>One row of the voltage/current result CSV, as read.</summary>
    public class VoltCurrentItem
    {
        public string DeviceType { get; set; }
        public string PowerPin { get; set; }
        public string GroundPin { get; set; }
        public string Voltage { get; set; }
        public string DropOnPower { get; set; }
        public string DropOnGround { get; set; }
        public string Current { get; set; }

        public string GetCompName() { throw new NotImplementedException(); }
        public bool IsPowerSupply() { throw new NotImplementedException(); }
        public double GetCurrentValue() { throw new NotImplementedException(); }
        public double GetVoltageValue() { throw new NotImplementedException(); }
    }

    public class CsvPinResultItem
    {
        public string ComponentDesignator { get; set; }
        public string PinDesignator { get; set; }
        public double Voltage { get; set; }
        public double Current { get; set; }
    }

    public static class CsvFileUtils
    {
        public static void ReplaceSemicolonToComma(string csvFilePath) { throw new NotImplementedException(); }
    }

    public class JsonMesh
    {
        public string Name { get; set; }
        public string Layer { get; set; }
        public IList<IList<int>> Vertices { get; set; }
        public IList<IList<int>> Patches { get; set; }
        public IList<uint> Colors { get; set; }
    }

    public class JsonText
    {
        public uint Color { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int Size { get; set; }
        public string Text { get; set; }
        public string Font { get; set; }
        public double Rotation { get; set; }
    }

    public class JsonColorLegend
    {
        public string Name { get; set; }
        public IList<IList<int>> Vertices { get; set; }
        public IList<IList<int>> Patches { get; set; }
        public IList<JsonText> Texts { get; set; }
        public IList<uint> Colors { get; set; }
    }
}
