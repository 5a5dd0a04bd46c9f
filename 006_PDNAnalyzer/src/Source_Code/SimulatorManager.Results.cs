// The result side of one board's simulation: the mesh and CSV results, their display on the board
// and the result panel's state. (issue 5)
using System;
using System.Collections.Generic;
using PDNAnalyzer.Data;

namespace PDNAnalyzer.Source_Code
{
    public partial class SimulatorManager
    {
        private bool isVoltageResult = true;
        private CurrentDensityUnit currentDensityUnit = CurrentDensityUnit.APerM2;
        private bool useManualScaleValue = false;
        private double minScaleValue = 0;
        private double maxScaleValue = 0;
        private readonly List<string> resultNets = new List<string>();
        private readonly List<string> filteredResultNets = new List<string>();
        private readonly List<string> resultLayers = new List<string>();
        private readonly List<string> filteredResultLayers = new List<string>();
        public event EventHandler MeshResultLoaded;
        public bool IsVoltageResult() { return isVoltageResult; }
        public CurrentDensityUnit GetCurrentDencityResultUnit() { return currentDensityUnit; }
        public bool GetIsUseManualScaleValue() { return useManualScaleValue; }
        public double GetMinScaleValue() { return minScaleValue; }
        public double GetMaxScaleValue() { return maxScaleValue; }
        public IEnumerable<string> GetSimulatorResultNets() { return resultNets; }
        public IEnumerable<string> GetFilteredResultNets() { return filteredResultNets; }
        public IEnumerable<string> GetSimulatorResultLayers() { return resultLayers; }
        public IEnumerable<string> GetFilteredResultLayers() { return filteredResultLayers; }
        public void LoadMeshFromFile(string meshFile, bool isVoltage) { throw new NotImplementedException(); }
        public void LoadCSVFile(string csvFile) { throw new NotImplementedException(); }
        public string GetOriginalString(string text) { throw new NotImplementedException(); }
        public string GetCorrectedString(string text) { throw new NotImplementedException(); }
        public string GetLayerName(string odbLayerName) { throw new NotImplementedException(); }
        public string GetODBLayerName(string layerName) { throw new NotImplementedException(); }
        public double GetCurrentDensityUnitValue(double value) { throw new NotImplementedException(); }
        public void FilterMeshResult(IEnumerable<string> nets, IEnumerable<string> layers, bool isVoltage, bool useManualScale,
            double minValue, double maxValue, CurrentDensityUnit unit) { throw new NotImplementedException(); }
        public void ClearMeshDisplay() { throw new NotImplementedException(); }
        public void SetPDNView(bool is3D) { throw new NotImplementedException(); }
        public bool IsMeshIn3DMode() { throw new NotImplementedException(); }
        public void RestoreViewConfig() { throw new NotImplementedException(); }
        public void ZoomToNextCurrentDencity(double threshold) { throw new NotImplementedException(); }
        public bool GetMeshValueByPoint(int x, int y, out double value, out int layerIndex, out int i, out int j,
            out string realNet, out string valueType, out string units, out string net) { throw new NotImplementedException(); }
        public List<ComponentObject> GetCommonComponent(NetObject net1, NetObject net2) { throw new NotImplementedException(); }
    }
}
