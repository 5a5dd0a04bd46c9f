// The simulation of one board. Issue 4 gives it its board, project and the fresh display state
// that the panels read; everything marked "issue 5" is declared for the build only and gets its
// behaviour with issue 5 (simulation).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EDP;
using PDNAnalyzer.Data;

namespace PDNAnalyzer.Source_Code
{
    public class SimulatorManager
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

        public SimulatorManager(PCB.IPCB_Board board)
        {
            Board = board;
            SourceCompModels = new List<CompPinModel>();
        }

        public PCB.IPCB_Board Board { get; private set; }

        /// <summary>
        /// The project the board belongs to; null when the workspace has none for it.
        /// </summary>
        public IProject Project
        {
            get
            {
                var client = DXP.GlobalVars.Client;
                var workspace = client == null ? null : client.GetDXPWorkspace();
                return workspace == null || Board == null ? null : workspace.DM_GetProjectFromPath(Board.GetState_FileName());
            }
        }

        public List<CompPinModel> SourceCompModels { get; private set; }

        public event EventHandler<SimulationProgressChangedEventArgs> SimulationProgressChanged;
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

        // issue 5
        public bool RunInBatch { get; set; }
        public bool IsRunningSimulation { get { throw new NotImplementedException(); } }
        public string MeshFile { get { throw new NotImplementedException(); } }
        public string CsvFile { get { throw new NotImplementedException(); } }
        public bool LoadFromTemplate(string fileName) { throw new NotImplementedException(); }
        public void SaveToTemplate(string fileName) { throw new NotImplementedException(); }
        public string GetDefaultConfigFolder() { throw new NotImplementedException(); }
        public string GetWorkingDirectory() { throw new NotImplementedException(); }
        public void SetWorkingDirectory(string folder) { throw new NotImplementedException(); }
        public string GetSolverResultsFolder() { throw new NotImplementedException(); }
        public void Run(bool waitForEnd) { throw new NotImplementedException(); }
        public void CancelSolver() { throw new NotImplementedException(); }
        public void PreProcess() { throw new NotImplementedException(); }
        public void GenerateODBFile() { throw new NotImplementedException(); }
        public void GenerateScriptFile() { throw new NotImplementedException(); }
        public void RunSolver(bool waitForEnd) { throw new NotImplementedException(); }
        public void NotifySimulateProgressChanged(string message, ProgressStatus status, int percent) { throw new NotImplementedException(); }
        internal ODBCache GetCurrentODBCache() { throw new NotImplementedException(); }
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

    /// <summary>
    /// Progress of a simulation run: its stage and message besides the percentage. (issue 5)
    /// </summary>
    public class SimulationProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public SimulationProgressChangedEventArgs(int progressPercentage, ProgressStatus status, string message)
            : base(progressPercentage, status)
        {
            Status = status;
            Message = message;
        }

        public ProgressStatus Status { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>(issue 5)</summary>
    static class SimulationConstants
    {
        public const string GenerateODBMessage = "Generating ODB++ files";
        public const string GenerateSettingsMessage = "Generating settings";
        public const string RunSolverMessage = "Running solver";
        public const string RunCancelledMessage = "Simulation cancelled";
    }

    /// <summary>(issue 5)</summary>
    public class VirtualCompId
    {
    }
}
