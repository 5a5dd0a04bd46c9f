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
}
