// The simulation of one board: its set-up (sources, loads and passives on a chain of power nets over
// one reference net, kept in a .pidc_config), its folders and the run: ODB++ export of the board with
// a virtual component per model, the solver settings, the solver, then its results. The result side
// (mesh and CSV results, their display and the result panel's state) is SimulatorManager.Results.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EDP;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PDNAnalyzer.AD;
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;

namespace PDNAnalyzer.Source_Code
{
    public partial class SimulatorManager
    {
        /// <summary>The solver program, beside the plug-in; SimulatorAsync stops it by this process name.</summary>
        public const string SolverProgram = "melnotro_plugin_AMD64.exe";

        private readonly IADManager adManager = new ADManager();
        private SimulatorAsync simulatorAsync;
        private string workingDirectory;
        private string configCheckSum = "";
        private volatile bool running;
        private volatile bool cancelled;
        private readonly object finishLock = new object();
        private string runError;

        public SimulatorManager(PCB.IPCB_Board board)
        {
            Board = board;
            SourceCompModels = new List<CompPinModel>();
            Nets = adManager.GetNetList(board);
            Components = adManager.GetComponentList(board);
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
        public List<CompPinModel> LoadCompModels { get; } = new List<CompPinModel>();
        public List<PassiveModel> PassiveModels { get; } = new List<PassiveModel>();
        /// <summary>The power nets from the sources' net to the loads' net, and the reference net under them.</summary>
        public List<NetObject> PowerNets { get; } = new List<NetObject>();
        public NetObject RefNet { get; private set; }
        public List<NetObject> Nets { get; private set; }
        public List<ComponentObject> Components { get; private set; }

        /// <summary>The pins the export renamed for their duplicate numbers (unique id to new name); CorrectTextMap has the names it corrected.</summary>
        public Dictionary<string, string> IDNameMap { get; private set; } = new Dictionary<string, string>();

        public event EventHandler<SimulationProgressChangedEventArgs> SimulationProgressChanged;

        /// <summary>In a batch the results are kept and checked but not shown on the board.</summary>
        public bool RunInBatch { get; set; }
        /// <summary>From the start of a run until its end is reported.</summary>
        public bool IsRunningSimulation { get { return running; } }
        public string MeshFile { get { return Path.Combine(GetSolverResultsFolder(), "Mesh.json"); } }
        public string CsvFile { get { return Path.Combine(GetSolverResultsFolder(), "VoltageCurrent.csv"); } }
        internal string OdbFile { get; private set; }
        internal string SettingsFile { get { return Path.Combine(GetWorkingDirectory(), "SolverSettings.json"); } }
        private string CacheFile { get { return Path.Combine(GetWorkingDirectory(), "PDNAnalyzer.odbcache"); } }
        private string BoardName { get { return Path.GetFileName(Board.GetState_FileName()); } }

        #region Set-up

        /// <summary>A .pidc_config: pins are pad names, none meaning all of the component's pins on the net.</summary>
        private class SetupFile
        {
            public List<string> PowerNets = new List<string>();
            public string RefNet;
            public List<PinModelSetup> Sources = new List<PinModelSetup>();
            public List<PinModelSetup> Loads = new List<PinModelSetup>();
            public List<PassiveSetup> Passives = new List<PassiveSetup>();
        }

        private class PinModelSetup
        {
            public string Name, PowerComponent, RefComponent;
            public List<string> PowerPins, RefPins;
            public double Voltage, Current, MaxCurrent, MaxPinCurrent, MinVoltage;
        }

        /// <summary>Without a Resistance the one guessed from the component's value is used.</summary>
        private class PassiveSetup
        {
            public string Component;
            public bool Enable = true;
            public double? Resistance;
        }

        /// <summary>Loads a set-up for this board; false when the file cannot be read or names what the board lacks.</summary>
        public bool LoadFromTemplate(string fileName)
        {
            try
            {
                var setup = JsonConvert.DeserializeObject<SetupFile>(File.ReadAllText(fileName));
                var powerNets = setup.PowerNets.Select(FindNet).ToList();
                var refNet = FindNet(setup.RefNet);
                if (refNet == null || powerNets.Count == 0 || powerNets.Contains(null))
                {
                    return false;
                }

                var sources = setup.Sources.Select(s => ToModel(s, powerNets[0], refNet, "VS_")).ToList();
                var loads = setup.Loads.Select(l => ToModel(l, powerNets.Last(), refNet, "VL_")).ToList();
                var passives = setup.Passives.Select(p => ToPassive(p, powerNets)).ToList();
                if (sources.Contains(null) || loads.Contains(null) || passives.Contains(null))
                {
                    return false;
                }

                PowerNets.Clear();
                PowerNets.AddRange(powerNets);
                RefNet = refNet;
                SourceCompModels.Clear();
                SourceCompModels.AddRange(sources);
                LoadCompModels.Clear();
                LoadCompModels.AddRange(loads);
                PassiveModels.Clear();
                PassiveModels.AddRange(passives);
                configCheckSum = DXP.Utils.GetFileMD5Hash(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SaveToTemplate(string fileName)
        {
            Func<CompPinModel, PinModelSetup> setupOf = m => new PinModelSetup
            {
                Name = m.Name, PowerComponent = m.PwrComponent.Designator, RefComponent = m.RefComponent.Designator,
                PowerPins = m.SelectedPowerPins.Select(p => p.Designator).ToList(), RefPins = m.SelectedRefPins.Select(p => p.Designator).ToList(),
                Voltage = m.Voltage, Current = m.Current, MaxCurrent = m.MaxCurrent, MaxPinCurrent = m.MaxPinCurrent, MinVoltage = m.MinVoltage,
            };
            var setup = new SetupFile
            {
                PowerNets = PowerNets.Select(n => n.Name).ToList(),
                RefNet = RefNet == null ? null : RefNet.Name,
                Sources = SourceCompModels.Select(setupOf).ToList(),
                Loads = LoadCompModels.Select(setupOf).ToList(),
                Passives = PassiveModels.Select(p => new PassiveSetup { Component = p.PwrComponent.Designator, Enable = p.Enable, Resistance = p.Resistance }).ToList(),
            };
            File.WriteAllText(fileName, JsonConvert.SerializeObject(setup, Formatting.Indented));
            configCheckSum = DXP.Utils.GetFileMD5Hash(fileName);
        }

        private NetObject FindNet(string name)
        {
            return Nets.FirstOrDefault(n => n.Name == name);
        }

        private ComponentObject FindComponent(string designator)
        {
            return Components.FirstOrDefault(c => c.Designator == designator);
        }

        private static IEnumerable<PinObject> PinsOn(ComponentObject component, NetObject net, List<string> names)
        {
            return component.GetPins(net).Where(p => names == null || names.Count == 0 || names.Contains(p.Designator));
        }

        private CompPinModel ToModel(PinModelSetup setup, NetObject powerNet, NetObject refNet, string prefix)
        {
            var power = FindComponent(setup.PowerComponent);
            var reference = FindComponent(setup.RefComponent ?? setup.PowerComponent);
            if (power == null || reference == null)
            {
                return null;
            }

            var model = new CompPinModel(setup.Name ?? power.Designator, power, reference, powerNet, refNet)
            {
                Voltage = setup.Voltage, Current = setup.Current, MaxCurrent = setup.MaxCurrent, MaxPinCurrent = setup.MaxPinCurrent,
                MinVoltage = setup.MinVoltage, VirtualCompName = prefix + power.Designator,
            };
            model.SelectedPowerPins.AddRange(PinsOn(power, powerNet, setup.PowerPins));
            model.SelectedRefPins.AddRange(PinsOn(reference, refNet, setup.RefPins));
            return model.SelectedPowerPins.Count > 0 && model.SelectedRefPins.Count > 0 ? model : null;
        }

        /// <summary>A passive joins two power nets; its in pin is on the one nearer the sources.</summary>
        private PassiveModel ToPassive(PassiveSetup setup, List<NetObject> powerNets)
        {
            var component = FindComponent(setup.Component);
            var nets = component == null ? new List<NetObject>() : powerNets.Where(component.IsConnectedToNet).ToList();
            if (nets.Count < 2)
            {
                return null;
            }

            var model = new PassiveModel(component, nets[0], nets[1], component.GetPins(nets[0])[0], component.GetPins(nets[1])[0])
            {
                Enable = setup.Enable, VirtualCompName = "VR_" + component.Designator,
            };
            if (setup.Resistance.HasValue)
            {
                model.Resistance = setup.Resistance.Value;
            }

            return model;
        }

        /// <summary>Every model the solver gets, in the order of the settings: sources, loads, passives.</summary>
        internal IEnumerable<CompPinModel> SolverModels()
        {
            return SourceCompModels.Concat(LoadCompModels).Concat(PassiveModels).Where(m => m.NeedVirtrualComponent());
        }

        #endregion

        #region Folders

        /// <summary>The board's folder.</summary>
        public string GetDefaultConfigFolder()
        {
            return Path.GetDirectoryName(Board.GetState_FileName());
        }

        /// <summary>By default PDNAnalyzer_Results/&lt;board&gt; beside the board.</summary>
        public string GetWorkingDirectory()
        {
            return workingDirectory ?? Path.Combine(GetDefaultConfigFolder(), "PDNAnalyzer_Results", Path.GetFileNameWithoutExtension(BoardName));
        }

        public void SetWorkingDirectory(string folder)
        {
            workingDirectory = folder.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string GetSolverResultsFolder()
        {
            return Path.Combine(GetWorkingDirectory(), "Results");
        }

        /// <summary>The cache of the working folder's last export and run; null when there is none.</summary>
        internal ODBCache GetCurrentODBCache()
        {
            return File.Exists(CacheFile) ? ODBCache.LoadFromFile(CacheFile) : null;
        }

        /// <summary>The names the working folder's last export corrected, for its results read without a run.</summary>
        private void LoadNameMaps()
        {
            var cache = GetCurrentODBCache() ?? new ODBCache();
            CorrectTextMap = cache.CorrectTextMap;
            IDNameMap = cache.IDNameMap;
        }

        #endregion

        #region Run

        /// <summary>
        /// Starts the run: export, settings and solver on a worker, progress reported through
        /// SimulationProgressChanged. With waitForEnd it returns when the run has ended.
        /// </summary>
        public void Run(bool waitForEnd)
        {
            if (running)
            {
                return;
            }

            if (simulatorAsync == null)
            {
                simulatorAsync = new SimulatorAsync(this);
            }

            // The last run's progress counter may still be winding down after its end.
            WaitWhile(() => simulatorAsync.IsRunning());
            running = true;
            simulatorAsync.Start();
            if (waitForEnd)
            {
                WaitWhile(() => IsRunningSimulation);
            }
        }

        private static void WaitWhile(Func<bool> condition)
        {
            while (condition())
            {
                if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
                {
                    Application.DoEvents();
                }

                Thread.Sleep(20);
            }
        }

        public void CancelSolver()
        {
            if (simulatorAsync != null && running)
            {
                cancelled = true;
                simulatorAsync.Cancel();
            }
        }

        /// <summary>Readies the run: its folders, no old results; a set-up without source or load cannot run.</summary>
        public void PreProcess()
        {
            running = true;
            cancelled = false;
            runError = null;
            try
            {
                Directory.CreateDirectory(GetSolverResultsFolder());
                File.Delete(MeshFile);
                File.Delete(CsvFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                runError = e.Message;
            }

            if (!HasSourceAndLoad())
            {
                runError = "The set-up has no source or no load.";
            }
        }

        /// <summary>A set-up runs only with a source and a load.</summary>
        public bool HasSourceAndLoad()
        {
            return SourceCompModels.Count > 0 && LoadCompModels.Count > 0;
        }

        private List<VirtualComponentTemplate> VirtualComponentTemplates()
        {
            return SolverModels().Select(m => new VirtualComponentTemplate
            {
                VirtualName = m.VirtualCompName,
                PowerComponent = m.PwrComponent.Designator,
                PowerPins = m.SelectedPowerPins.Select(p => p.Descriptor).ToList(),
                GroundComponent = m.RefComponent.Designator,
                GroundPins = m.SelectedRefPins.Select(p => p.Descriptor).ToList(),
            }).ToList();
        }

        /// <summary>
        /// Exports the board with the virtual components, from a scratch copy so the open board keeps
        /// its names. The last export is reused while the board file and the virtual components are
        /// those the cache holds.
        /// </summary>
        public void GenerateODBFile()
        {
            if (runError != null)
            {
                return;
            }

            try
            {
                var boardFile = Board.GetState_FileName();
                var templates = VirtualComponentTemplates();
                var cache = GetCurrentODBCache() ?? new ODBCache();
                var boardCheckSum = DXP.Utils.GetFileMD5Hash(boardFile);
                var comparer = new VirtualComponentTemplateComparer();
                if (cache.BoardFileCheckSum == boardCheckSum && File.Exists(cache.ODBFile) && cache.VirtualComponentss.Count == templates.Count
                    && templates.All(t => cache.VirtualComponentss.Contains(t, comparer)))
                {
                    OdbFile = cache.ODBFile;
                    CorrectTextMap = cache.CorrectTextMap;
                    IDNameMap = cache.IDNameMap;
                    adManager.OutputMessage(BoardName, MessageClass.eMessage_Info, "ODB++ export of the last run reused: " + OdbFile);
                    return;
                }

                var scratch = Path.Combine(GetWorkingDirectory(), Path.GetFileNameWithoutExtension(boardFile) + "_" + ConstValue.DummyFileName
                    + DateTime.Now.Ticks + Path.GetExtension(boardFile));
                File.Copy(boardFile, scratch, true);
                try
                {
                    // The virtual components find their pins by the board's names, so the names are corrected after them.
                    var copy = PCB.IPCB_ServerInterfaceHelper.LoadPCBBoardByPath(PCB.GlobalVars.PCBServer, scratch);
                    ADManager.GenerateVirtualCompnentsInBoard(copy, new Dictionary<PCB.IPCB_Pad, int>(), SolverModels(), new List<PCB.IPCB_Component>());
                    CorrectTextMap = ADManager.CorrectInvalidCharsInBoard(copy);
                    IDNameMap = ADManager.CorrectDuplicatePinNumberInBoard(copy);
                    OdbFile = Path.Combine(GetWorkingDirectory(), "ODB", Path.GetFileNameWithoutExtension(boardFile) + ".odb.json");
                    PCB.GlobalVars.PCBServer.ExportODB(copy, OdbFile);
                }
                finally
                {
                    File.Delete(scratch);
                }

                // A new export: results of earlier runs no longer belong to it.
                ODBCache.SaveToFile(new ODBCache
                {
                    BoardFileCheckSum = boardCheckSum, ODBFile = OdbFile, VirtualComponentss = templates,
                    CorrectTextMap = CorrectTextMap, IDNameMap = IDNameMap,
                }, CacheFile);
            }
            catch (Exception e)
            {
                runError = "ODB++ export failed: " + e.Message;
            }
        }

        public void GenerateScriptFile()
        {
            if (runError != null)
            {
                return;
            }

            try
            {
                new SolverSettingsGenerator(this).GenerateSettingsFile(SettingsFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                runError = "Solver settings failed: " + e.Message;
            }
        }

        /// <summary>
        /// Runs the solver to its end. With waitForEnd the run's results are taken here; otherwise
        /// when the solver's finish is reported (NotifySimulateProgressChanged), on the thread that
        /// started the run.
        /// </summary>
        public void RunSolver(bool waitForEnd)
        {
            if (runError == null && !cancelled)
            {
                var log = Path.Combine(GetSolverResultsFolder(), "solver.log");
                try
                {
                    // CodeBase is where the plug-in was loaded from, also when the assembly runs from a shadow copy.
                    var program = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SimulatorManager).Assembly.CodeBase).LocalPath), SolverProgram);
                    var info = new ProcessStartInfo(program, "\"" + SettingsFile + "\"")
                    {
                        UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, WorkingDirectory = GetSolverResultsFolder(),
                    };
                    string output;
                    using (var process = Process.Start(info))
                    {
                        output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                    }

                    File.WriteAllText(log, output);
                    string code = null;
                    if (!output.Split('\n').Any(line => StringUtils.ExtractSolverExitCode(line, out code)) || code != "0")
                    {
                        runError = code == null ? "The solver stopped; see " + log : "The solver failed with exit code " + code + "; see " + log;
                    }
                }
                catch (Exception e) when (e is IOException || e is Win32Exception || e is InvalidOperationException)
                {
                    runError = "The solver could not run: " + e.Message;
                }
            }

            if (waitForEnd)
            {
                FinishRun();
            }
        }

        /// <summary>
        /// Reports the run's progress. The solver's finish ends the run: its results are loaded and
        /// checked (shown on the board unless in a batch) and the end is reported with "Pass",
        /// "Fail" or what went wrong. After a cancel nothing more is reported.
        /// </summary>
        public void NotifySimulateProgressChanged(string message, ProgressStatus status, int percent)
        {
            if (status == ProgressStatus.FinishSolver && !running)
            {
                return;
            }

            var handler = SimulationProgressChanged;
            if (handler != null)
            {
                handler(this, new SimulationProgressChangedEventArgs(percent, status, message));
            }

            if (status == ProgressStatus.FinishSolver)
            {
                // In a batch the reports come on pool threads, so two may reach the finish at once; the results are taken once.
                lock (finishLock)
                {
                    if (running)
                    {
                        FinishRun();
                    }
                }
            }
            else if (status == ProgressStatus.EndFailed || status == ProgressStatus.EndSuccessfullly)
            {
                running = false;
            }
        }

        private void FinishRun()
        {
            if (cancelled)
            {
                running = false;
                return;
            }

            string result = null;
            if (runError == null && !(File.Exists(CsvFile) && File.Exists(MeshFile)))
            {
                runError = "The solver wrote no results in " + GetSolverResultsFolder();
            }

            if (runError == null)
            {
                try
                {
                    LoadCSVFile(CsvFile);
                    if (!RunInBatch)
                    {
                        LoadMeshFromFile(MeshFile, true);
                    }

                    var pass = SourceCompModels.All(m => m.PassSourceSuccessCriteria()) && LoadCompModels.All(m => m.PassLoadSuccessCriteria());
                    result = pass ? "Pass" : "Fail";
                    var cache = GetCurrentODBCache() ?? new ODBCache();
                    cache.ConfigCheckSum = configCheckSum;
                    cache.MeshFile = MeshFile;
                    cache.CsvFile = CsvFile;
                    cache.ResultString = result;
                    ODBCache.SaveToFile(cache, CacheFile);
                }
                catch (Exception e)
                {
                    runError = "The results could not be loaded: " + e.Message;
                }
            }

            adManager.OutputMessage(BoardName, runError == null ? MessageClass.eMessage_Info : MessageClass.eMessage_Error,
                "Simulation " + (runError == null ? "finished: " + result : "failed: " + runError));
            NotifySimulateProgressChanged(runError ?? result, runError == null ? ProgressStatus.EndSuccessfullly : ProgressStatus.EndFailed, 100);
        }

        #endregion
    }

    /// <summary>
    /// Progress of a simulation run: its stage and message besides the percentage.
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

    static class SimulationConstants
    {
        public const string GenerateODBMessage = "Generating ODB++ files";
        public const string GenerateSettingsMessage = "Generating settings";
        public const string RunSolverMessage = "Running solver";
        public const string RunCancelledMessage = "Simulation cancelled";
    }

    /// <summary>A virtual component as the solver settings name it: its kind and value, its power pins first.</summary>
    public class VirtualCompId
    {
        public int Id { get; set; }
        public string Name { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public VirtualCompIdType Type { get; set; }
        public double Value { get; set; }
        public int PowerPins { get; set; }
    }
}
