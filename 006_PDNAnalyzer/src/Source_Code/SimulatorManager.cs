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
    public partial class SimulatorManager
    {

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
