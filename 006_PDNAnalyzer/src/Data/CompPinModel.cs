// Declared for the build only: issue 5 (simulation) gives these their behaviour.
using System;
using System.Collections.Generic;

namespace PDNAnalyzer.Data
{
    /// <summary>
    /// A power/reference pin pair of one component and its result.
    /// </summary>
    public class CompPinModel
    {
        public CompPinModel(string name, ComponentObject pwrComponent, ComponentObject refComponent, NetObject pwrNet, NetObject refNet)
        {
        }

        public List<PinObject> SelectedPowerPins { get; } = new List<PinObject>();
        public List<PinObject> SelectedRefPins { get; } = new List<PinObject>();
        public string VirtualCompName { get; set; }
        public ResultData ResultData { get; } = new ResultData();

        public virtual bool NeedVirtrualComponent() { throw new NotImplementedException(); }
        public virtual bool NeedOffsetVirtualPin() { throw new NotImplementedException(); }
        public virtual double GetPassiveValue() { throw new NotImplementedException(); }
        public string GetCurrentResultString() { throw new NotImplementedException(); }
        public string GetPwrPinCurrentResultString() { throw new NotImplementedException(); }
        public bool PassSourceSuccessCriteria() { throw new NotImplementedException(); }
        public bool PassLoadSuccessCriteria() { throw new NotImplementedException(); }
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
