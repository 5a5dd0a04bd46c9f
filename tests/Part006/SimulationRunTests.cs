/*
 * Runs the PDN analyser plug-in end to end inside the stub host. Each test copies the sample board
 * and set-up into its own temporary folder and starts a host client on a board. It then loads the
 * plug-in, opens its main panel with the RunPIDC command, and drives the panel's SimulatorManager
 * through button presses with pre-answered file dialogs or through direct calls. Progress events
 * gather in a shared list that the assertions read to check stage order and the final status and
 * message. Results are read from the solver's CSV, the ODB export and the cache file in the
 * working directory. Other tests load small generated boards straight into the PCB server to check
 * name correction, resistance parsing and virtual pin placement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CSharpPlugin;
using DXP;
using PDNAnalyzer.AD;
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;
using Xunit;

namespace Tests.Part006
{
    /// <summary>
    /// The run side of part 006 as the host runs it: the plug-in on the host's PDN sample board (a
    /// 5 V source J1, the resistor R1 "100m" from VIN to VOUT, a 1 A load U1, GND back by two vias),
    /// driven through the main panel's buttons with the file dialogs answered.
    /// </summary>
    public class SimulationRunTests : IDisposable
    {
        /// <summary>
        /// Four levels up from the test output folder; holds the sample board and set-up that every
        /// test copies.
        /// </summary>
        private static readonly string HostFolder = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Host");
        /// <summary>
        /// A new name per instance, and xUnit makes one instance per test, so the recursive delete
        /// in Dispose removes only this test's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pdn-run-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Written by the SimulationProgressChanged handler under a lock, because batch runs raise
        /// the event on a worker thread; tests read it once a run has ended.
        /// </summary>
        private readonly List<SimulationProgressChangedEventArgs> progress = new List<SimulationProgressChangedEventArgs>();
        /// <summary>
        /// Stays null when a test never calls Start, which is why Dispose uses a null-conditional
        /// call.
        /// </summary>
        private Client client;

        public SimulationRunTests()
        {
            // The copies get the fixed names board.json and setup.pidc_config, which Start's
            // default and the tests rely on.
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(HostFolder, "pdn-board.json"), Path_("board.json"));
            File.Copy(Path.Combine(HostFolder, "pdn-board.pidc_config"), Path_("setup.pidc_config"));
        }

        public void Dispose()
        {
            // Cleared so the solver delay set by the cancel test cannot reach runs started later
            // in the same process.
            Environment.SetEnvironmentVariable("PDN_SOLVER_DELAY_MS", null);
            client?.Quit();
            Directory.Delete(folder, true);
        }

        private string Path_(string name) { return Path.Combine(folder, name); }

        private SimulatorManager Start(string board = "board.json")
        {
            // Progress comes to the panel's thread, as in the host.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The synchronization context must be installed before the client starts so that
            // posted progress arrives on this thread. The data folder is pointed into the test
            // folder so the host's files go away with it. CurrentSimulator is read only after
            // RunPIDC has opened the panel, and the handler is attached last so only this test's
            // runs are recorded.
            client = Host.Program.StartClient(Path_(board), true);
            client.DataFolder = Path_("host");
            Host.Program.LoadPlugin(client, typeof(PDNAnalyzerServerModule).Assembly.Location);
            client.RunCommand("RunPIDC", "");
            var simulator = Commands.MainPanelView.CurrentSimulator;
            simulator.SimulationProgressChanged += (s, e) => { lock (progress) progress.Add(e); };
            return simulator;
        }

        private static void Press(string button, params string[] files)
        {
            // The answers are queued before the press so that the dialogs the button opens take
            // them; a false result from Press means no enabled button of that name was found
            // within the minute.
            Host.PanelPresses.AnswerFileDialogs(files);
            Assert.True(Host.PanelPresses.Press(button, TimeSpan.FromMinutes(1)), "no enabled button " + button);
        }

        private static void PumpUntil(Func<bool> condition)
        {
            // Application.DoEvents pumps the message loop, so posted progress and the panel's
            // handlers run on this thread while it waits; polls every 20 ms and fails the test
            // after one minute.
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromMinutes(1), "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The export takes the board file's name: board.json gives board.odb.json, and spaces.json
        /// gives spaces.odb.json.
        /// </summary>
        private static string Odb(SimulatorManager simulator) { return Path.Combine(simulator.GetWorkingDirectory(), "ODB", "board.odb.json"); }

        private static string[] CsvRow(SimulatorManager simulator, string device)
        {
            // Returns the first row whose first column equals the device name; First throws when
            // no row matches, which fails the test.
            return File.ReadAllLines(simulator.CsvFile).Select(l => l.Split(',')).First(c => c[0] == device);
        }

        /// <summary>
        /// Invariant culture so the solver's decimal points parse the same on any machine locale.
        /// </summary>
        private static double Number(string text) { return double.Parse(text, CultureInfo.InvariantCulture); }

        [Fact]
        public void SetUpIsSavedToAConfigAndLoadedBackThroughTheMainPanel()
        {
            var simulator = Start();
            Press("Load set-up", Path_("setup.pidc_config"));
            Assert.Equal(new[] { "VIN", "VOUT" }, simulator.PowerNets.Select(n => n.Name));
            Assert.Equal("GND", simulator.RefNet.Name);
            var source = Assert.Single(simulator.SourceCompModels);
            Assert.Equal(("J1-1", "J1-2", 5.0), (source.SelectedPowerPins.Single().Descriptor, source.SelectedRefPins.Single().Descriptor, source.Voltage));
            // The comment "100m" on R1 must come out as 0.1 ohm, compared to nine decimals.
            Assert.Equal(0.1, Assert.Single(simulator.PassiveModels).Resistance, 9);

            // Saving only names a file, so the folder it goes into is made first.
            Directory.CreateDirectory(Path_("saved"));
            // These edits live only in memory until the save; reloading the original set-up then
            // brings the load back to 1 A, which shows the original file was not written.
            simulator.LoadCompModels[0].Current = 2.5;
            simulator.PassiveModels[0].Enable = false;
            Press("Save set-up", Path_("saved/edited.pidc_config"));
            Press("Load set-up", Path_("setup.pidc_config"));
            Assert.Equal(1.0, simulator.LoadCompModels[0].Current);

            // Loading the edited file restores 2.5 A and the disabled passive, while MinVoltage
            // 4.8 comes through unchanged from the original set-up.
            Press("Load set-up", Path_("saved/edited.pidc_config"));
            var load = Assert.Single(simulator.LoadCompModels);
            Assert.Equal(("U1-1", "U1-2", 2.5, 4.8), (load.SelectedPowerPins.Single().Descriptor, load.SelectedRefPins.Single().Descriptor, load.Current, load.MinVoltage));
            Assert.False(simulator.PassiveModels[0].Enable);

            // The project remembers the folder of the last set-up file.
            var options = (ServerOptions)typeof(PDNAnalyzerServerModule).GetProperty("PDNServerOptions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // PDNServerOptions is a non-public static property, so it is read by reflection; the
            // folder expected is the one of the last set-up file used, saved/edited.pidc_config.
            Assert.Equal(Path_("saved"), options.GetProjectOption(simulator.Project.DM_ProjectFullPath()).DefaultConfigFolder);
        }

        [Fact]
        public void RunGoesThroughItsStagesWritesAndLoadsTheResultsAndTheNextRunReusesTheExport()
        {
            var simulator = Start();
            Press("Load set-up", Path_("setup.pidc_config"));
            Press("Run");

            var stages = new[] { ProgressStatus.StartODB, ProgressStatus.FinishODB, ProgressStatus.StartSettings, ProgressStatus.FinishSettings,
                ProgressStatus.StartSolver, ProgressStatus.FinishSolver, ProgressStatus.EndSuccessfullly };
            var statuses = progress.Select(p => p.Status).ToList();
            // Sorting the stages by the index of their first report gives back the expected order
            // only if they were reported in that order. A stage never reported has index -1 and
            // sorts to the front, so a missing StartODB would pass this check; the next line
            // rejects any -1.
            Assert.True(stages.SequenceEqual(stages.OrderBy(s => statuses.IndexOf(s))), string.Join(" ", statuses));
            Assert.DoesNotContain(-1, stages.Select(s => statuses.IndexOf(s)));
            var end = progress.Last(p => p.Status == ProgressStatus.EndSuccessfullly);
            Assert.Equal((100, "Pass"), (end.ProgressPercentage, end.Message));
            Assert.False(simulator.IsRunningSimulation);

            // Ohm's law over the board: 1 A through R1 (0.1 ohm) and the copper leaves the load under 4.9 V.
            var row = CsvRow(simulator, "Current:VL_U1");
            // 5 V less 1 A times 0.1 ohm is 4.9 V, and the copper resistance takes the load a
            // little lower, hence the upper bound of 4.9.
            Assert.InRange(Number(row[3]), 4.85, 4.9);
            // Columns 1 and 2 hold the load's power and reference pins, and column 6 its current.
            Assert.Equal(("U1-1", "U1-2", 1.0), (row[1], row[2], Number(row[6])));
            Assert.Equal(1.0, simulator.SourceCompModels[0].ResultData.Current, 3);
            Assert.Equal(Number(row[3]), simulator.LoadCompModels[0].ResultData.Voltage, 6);
            Assert.Equal(new[] { "GND", "VIN", "VOUT" }, simulator.GetSimulatorResultNets().OrderBy(n => n));
            // In an interactive run the mesh is put onto the board; the batch test below expects
            // the opposite.
            Assert.Contains("VIN", ((PCB.PcbBoard)simulator.Board).Meshes.First());

            // Neither the board nor the set-up changes before the second run, so its export must
            // keep this write time and the run must end with the same message.
            var exported = File.GetLastWriteTimeUtc(Odb(simulator));
            progress.Clear();
            Press("Run");
            Assert.Equal(exported, File.GetLastWriteTimeUtc(Odb(simulator)));
            Assert.Equal(ProgressStatus.EndSuccessfullly, progress.Last().Status);
            Assert.Equal(end.Message, progress.Last().Message);
        }

        [Fact]
        public void CancelStopsTheSolverAndReportsTheCancel()
        {
            var simulator = Start();
            Press("Load set-up", Path_("setup.pidc_config"));
            // Set before the click so the solver process started by this run inherits it; Dispose
            // clears it.
            Environment.SetEnvironmentVariable("PDN_SOLVER_DELAY_MS", "30000");
            // PerformClick returns at once, unlike Press, so the test can keep pumping messages
            // while the run goes on.
            Host.PanelPresses.FindButton("Run").PerformClick();
            Process solver = null;
            PumpUntil(() => (solver = OurSolver()) != null && progress.ToList().Any(p => p.Status == ProgressStatus.StartSolver));

            // Cancel stops every solver by its name: wait until no one else's runs.
            PumpUntil(() => Process.GetProcessesByName("melnotro_plugin_AMD64").All(p => p.Id == solver.Id));

            // Any other solver of that name still running would be ended by the cancel too;
            // waiting until only ours is left keeps the check to this run.
            Host.PanelPresses.FindButton("Cancel").PerformClick();
            PumpUntil(() => !simulator.IsRunningSimulation);
            // The cancel must end the solver process itself within five seconds, not only the run
            // flag.
            Assert.True(solver.WaitForExit(5000));
            // Exactly one end report is allowed: a failed end with the cancel message, no CSV, and
            // the Run button back on the panel.
            var end = progress.Single(p => p.Status == ProgressStatus.EndFailed || p.Status == ProgressStatus.EndSuccessfullly);
            Assert.Equal((ProgressStatus.EndFailed, "Simulation cancelled"), (end.Status, end.Message));
            Assert.False(File.Exists(simulator.CsvFile));
            Assert.NotNull(Host.PanelPresses.FindButton("Run"));
        }

        [Fact]
        public void ARunInABatchEndsOnItsWorkerKeepsTheMeshOffTheBoardAndCachesItsResultForTheSetUp()
        {
            var simulator = Start();
            // Loads the set-up straight into the simulator, without the panel or a dialog.
            Assert.True(simulator.LoadFromTemplate(Path_("setup.pidc_config")));
            simulator.RunInBatch = true;
            // The working directory ends in a separator; the CSV path asserted below shows the
            // results land in its Results folder.
            simulator.SetWorkingDirectory(Path_("batch") + "\\setup\\");
            // The run happens on a separate thread with a one-minute limit on the join; its
            // progress events arrive on that thread, hence the lock in the handler.
            var worker = new Thread(() => simulator.Run(true));
            worker.Start();
            Assert.True(worker.Join(TimeSpan.FromMinutes(1)));

            Assert.Equal((ProgressStatus.EndSuccessfullly, "Pass"), (progress.Last().Status, progress.Last().Message));
            Assert.Equal(Path.Combine(Path_("batch"), "setup", "Results", "VoltageCurrent.csv"), simulator.CsvFile);
            Assert.True(File.Exists(simulator.MeshFile));
            // A batch run writes the mesh file but leaves the board's meshes empty.
            Assert.Empty(((PCB.PcbBoard)simulator.Board).Meshes);
            // The cache ties the result to the set-up: the MD5 of the config file, the result
            // string, and the CSV and mesh paths of this run.
            var cache = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(simulator.GetWorkingDirectory(), "PDNAnalyzer.odbcache")));
            Assert.Equal(DXP.Utils.GetFileMD5Hash(Path_("setup.pidc_config")), (string)cache["ConfigCheckSum"]);
            Assert.Equal(("Pass", simulator.CsvFile, simulator.MeshFile), ((string)cache["ResultString"], (string)cache["CsvFile"], (string)cache["MeshFile"]));
        }

        /// <summary>The solver process this test process started (others may run theirs).</summary>
        private static Process OurSolver()
        {
            // Reads /proc/<pid>/stat, whose fields after the last ')' (the process name may hold
            // spaces or brackets) begin with the state and then the parent pid. Splitting " S 1234
            // ..." on spaces gives an empty string, the state and the parent pid, so index 2 is
            // the parent, matched against this process's id.
            var self = Process.GetCurrentProcess().Id.ToString();
            return Process.GetProcessesByName("melnotro_plugin_AMD64")
                .FirstOrDefault(p => File.ReadAllText("/proc/" + p.Id + "/stat").Split(')').Last().Split(' ')[2] == self);
        }

        /// <summary>The export is made again only when the board file or the virtual components differ from the cached ones.</summary>
        [Theory]
        [InlineData("nothing", true)]
        [InlineData("board file", false)]
        [InlineData("passive disabled", false)]
        [InlineData("load current", true)]
        public void TheExportIsReusedWhileTheBoardAndTheVirtualComponentsAreTheCachedOnes(string change, bool reused)
        {
            // The first export gives a write time that the second PreProcess and GenerateODBFile
            // pair must either keep or replace.
            var simulator = Start();
            Assert.True(simulator.LoadFromTemplate(Path_("setup.pidc_config")));
            simulator.PreProcess();
            simulator.GenerateODBFile();
            var first = File.GetLastWriteTimeUtc(Odb(simulator));
            // The pause gives a rewritten export a later write time than the first one.
            Thread.Sleep(20);
            switch (change)
            {
                // One appended space changes the board file's content while keeping it valid JSON.
                case "board file": File.AppendAllText(Path_("board.json"), " "); break;
                case "passive disabled": simulator.PassiveModels[0].Enable = false; break;
                case "load current": simulator.LoadCompModels[0].Current = 3; break;
            }

            simulator.PreProcess();
            simulator.GenerateODBFile();
            // A changed board file or a disabled passive forces a new export, while a new load
            // current keeps the old one.
            Assert.Equal(reused, first == File.GetLastWriteTimeUtc(Odb(simulator)));
            // A disabled passive is left out of the export, so VR_R1 disappears only in that case.
            Assert.Equal(change != "passive disabled", File.ReadAllText(Odb(simulator)).Contains("VR_R1"));
        }

        [Theory]
        [InlineData("{\"PowerNets\":[\"VIN\",\"VOUT\"],\"RefNet\":\"GND\"}", true)]
        [InlineData("{\"PowerNets\":[\"VIN\",\"NOPE\"],\"RefNet\":\"GND\"}", false)]
        [InlineData("{\"PowerNets\":[\"VIN\"],\"RefNet\":\"GND\",\"Passives\":[{\"Component\":\"R1\"}]}", false)]
        [InlineData("{\"PowerNets\":[\"VIN\"],\"RefNet\":\"GND\",\"Sources\":[{\"PowerComponent\":\"U1\"}]}", false)]
        [InlineData("{\"PowerNets\":[\"VIN\"],\"RefNet\":\"GND\",\"Sources\":[{\"PowerComponent\":\"J1\",\"PowerPins\":[\"2\"]}]}", false)]
        [InlineData("not json", false)]
        public void ASetUpLoadsOnlyWhenTheBoardHasWhatItNames(string config, bool loads)
        {
            var simulator = Start();
            File.WriteAllText(Path_("other.pidc_config"), config);
            // Only the first set-up matches the board. The others name an unknown net, a passive
            // that reaches VOUT when only VIN is a power net, U1 as a source, J1's pin 2 (its
            // reference pin in the sample set-up) as a power pin, or text that is not JSON.
            Assert.Equal(loads, simulator.LoadFromTemplate(Path_("other.pidc_config")));
        }

        [Fact]
        public void ASetUpWithoutALoadEndsTheRunWithItsMessage()
        {
            var simulator = Start();
            // The set-up names a source but no load, yet it still loads; the run then ends failed
            // with the message below.
            File.WriteAllText(Path_("other.pidc_config"), "{\"PowerNets\":[\"VIN\"],\"RefNet\":\"GND\",\"Sources\":[{\"PowerComponent\":\"J1\",\"Voltage\":5}]}");
            Assert.True(simulator.LoadFromTemplate(Path_("other.pidc_config")));
            simulator.Run(true);
            Assert.Equal((ProgressStatus.EndFailed, "The set-up has no source or no load."), (progress.Last().Status, progress.Last().Message));
        }

        private static PCB.PcbBoard Board(string json, string folder)
        {
            // A fresh file name per board lets one test load several boards into the same folder.
            var file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".json");
            // One signal layer and two nets, "A B" with a space and "C", are enough for the
            // components the tests add.
            File.WriteAllText(file, "{\"layers\":[{\"name\":\"Top\",\"type\":\"signal\",\"thickness\":1.4}],\"nets\":[\"A B\",\"C\"],\"components\":[" + json + "]}");
            return (PCB.PcbBoard)((PCB.PcbServer)PCB.GlobalVars.PCBServer).LoadBoard(file);
        }

        private static string Component(string designator, string comment, params string[] pads)
        {
            // Pads alternate between the nets: pad 0 on "A B" at x 0, pad 1 on "C" at x 100, and
            // so on, so a two-pad part spans both nets.
            return "{\"designator\":\"" + designator + "\",\"comment\":\"" + comment + "\",\"pads\":["
                + string.Join(",", pads.Select((p, i) => "{\"name\":\"" + p + "\",\"net\":\"" + (i % 2 == 0 ? "A B" : "C") + "\",\"x\":" + i * 100 + ",\"y\":0,\"xSize\":40}")) + "]}";
        }

        [Theory]
        [InlineData("R1", "100m", 0.1)]
        [InlineData("R2", "4K7", 4700)]
        [InlineData("R3", "2.2k 1%", 2200)]
        [InlineData("R4", "1M5", 1500000)]
        [InlineData("R5", "0R1", 0.1)]
        [InlineData("R6", "10", 10)]
        [InlineData("R7", "Resistor", 0)]
        [InlineData("C1", "100n", 0)]
        public void ResistanceIsGuessedFromAResistorsValue(string designator, string comment, double ohms)
        {
            // Cases: "4K7" puts the multiplier letter where the decimal point is, giving 4700;
            // "2.2k 1%" ignores the tolerance; "0R1" gives 0.1; a comment with no value and a
            // capacitor both give 0.
            var board = Board(Component(designator, comment, "1", "2"), folder);
            var component = ((IADManager)new ADManager()).GetComponentList(board).Single();
            Assert.Equal(ohms, component.Resistance, 6);
        }

        [Fact]
        public void DesignatorsSortByPrefixThenNumberAfterThoseWithoutNumber()
        {
            // Designators without a number come first ("A", "U"), then the rest by prefix and by
            // number as a value, so R2 comes before R10.
            var sorted = new[] { "R10", "R2", "C1", "R1", "U", "J1", "A" }.OrderBy(d => d, new DesignatorComparer());
            Assert.Equal(new[] { "A", "U", "C1", "J1", "R1", "R2", "R10" }, sorted);
        }

        [Fact]
        public void NamesWithSpacesOrSemicolonsAndDuplicatePinNumbersAreCorrectedInTheExportAndItsSettings()
        {
            // "R 1" appears twice and "R;2" holds a semicolon; the first component has two pads
            // named 1 and the comment "1 k".
            var board = Board(Component("R 1", "1 k", "1", "1") + "," + Component("R;2", "x", "1", "2") + "," + Component("R 1", "y", "1", "2"), folder);
            // The returned map keys are the original names that needed changes, net names
            // included, and their values the corrected names.
            var names = ADManager.CorrectInvalidCharsInBoard(board);
            var renamed = board.Objects.OfType<PCB.PcbComponent>().Select(c => c.Name.Text).ToList();
            var net = board.FindNet(names["A B"]);
            Assert.Equal(new[] { "A B", "R 1", "R;2" }, names.Keys.OrderBy(k => k));
            Assert.StartsWith("A_B", net.Name);
            // Both components named "R 1" get the same corrected name, so a name is corrected once
            // per original string.
            Assert.Equal(renamed[0], renamed[2]);
            Assert.StartsWith("R_1", renamed[0]);
            Assert.StartsWith("R_2", renamed[1]);
            Assert.Equal("1_k", board.Objects.OfType<PCB.PcbComponent>().First().Comment.Text);

            // Each pad of the component is renamed to its UniqueId followed by its 1-based
            // position, for example ids a and b become a1 and b2, and the returned map gives each
            // new name by UniqueId.
            var pins = ADManager.CorrectDuplicatePinNumberInBoard(board);
            var pads = board.Objects.OfType<PCB.PcbComponent>().First().Members.OfType<PCB.PcbPad>().ToList();
            Assert.Equal(pads.Select(p => p.UniqueId + (pads.IndexOf(p) + 1)), pads.Select(p => p.Name));
            Assert.Equal(pads.Select(p => p.Name), pads.Select(p => pins[p.UniqueId]));

            // A run exports those names and gives them to the solver: the source J 1 and a second pin 1 of the load U1.
            var u1Ground = "{ \"name\": \"2\", \"net\": \"GND\", \"x\": 1000";
            File.WriteAllText(Path_("spaces.json"), File.ReadAllText(Path_("board.json")).Replace("\"VIN\"", "\"V IN\"").Replace("\"J1\"", "\"J 1\"")
                .Replace(u1Ground, "{ \"name\": \"1\", \"net\": \"VOUT\", \"x\": 1000, \"y\": 120, \"xSize\": 60 }, " + u1Ground));
            File.WriteAllText(Path_("spaces.pidc_config"), File.ReadAllText(Path_("setup.pidc_config")).Replace("\"VIN\"", "\"V IN\"").Replace("\"J1\"", "\"J 1\""));
            var simulator = Start("spaces.json");
            Assert.True(simulator.LoadFromTemplate(Path_("spaces.pidc_config")));
            simulator.Run(true);
            Assert.Equal((ProgressStatus.EndSuccessfullly, "Pass"), (progress.Last().Status, progress.Last().Message));
            // The corrected net is the only quoted token of the solver settings that starts with
            // V_IN, and the export must use that same name.
            var corrected = File.ReadAllText(Path.Combine(simulator.GetWorkingDirectory(), "SolverSettings.json")).Split('"').Single(s => s.StartsWith("V_IN"));
            Assert.Contains("\"" + corrected + "\"", File.ReadAllText(Path.Combine(simulator.GetWorkingDirectory(), "ODB", "spaces.odb.json")));
            Assert.Equal("V IN", simulator.GetOriginalString(corrected));

            // The result rows name the corrected source and pins, which the name maps lead back to J 1 and U1's two pins 1.
            var source = CsvRow(simulator, "Source:" + simulator.GetCorrectedString("VS_J 1"));
            // Pin descriptors read "designator-pin", so the text before '-' is the corrected
            // designator, and it must map back to "J 1".
            Assert.Equal(("J 1", "J 1"), (simulator.GetOriginalString(source[1].Split('-')[0]), simulator.GetOriginalString(source[2].Split('-')[0])));
            // The load's two rows follow each other, one per power pin, and column 1 carries the
            // renamed pin number that IDNameMap holds for each pin.
            var load = File.ReadAllLines(simulator.CsvFile).SkipWhile(l => !l.StartsWith("Current:VL_U1")).Take(2).Select(l => l.Split(',')[1]);
            Assert.Equal(simulator.LoadCompModels[0].SelectedPowerPins.Select(p => "U1-" + simulator.IDNameMap[p.UniqueID]), load);
            Assert.True(simulator.SourceCompModels[0].ResultData.Inited);
        }

        [Fact]
        public void VirtualPinCopiesOfOnePadSpreadRoundItInRings()
        {
            var simulator = Start();
            var j1 = simulator.Components.Single(c => c.Designator == "J1");
            var models = Enumerable.Range(1, 9).Select(i =>
            {
                // Nine virtual models all sit on J1's first pin, so their pads must be spread out
                // round that one pad.
                var model = new CompPinModel("L" + i, j1, j1, null, null) { VirtualCompName = "V" + i };
                model.SelectedPowerPins.Add(j1.GetPins()[0]);
                return model;
            }).ToList();
            var created = new List<PCB.IPCB_Component>();
            ADManager.GenerateVirtualCompnentsInBoard(simulator.Board, new Dictionary<PCB.IPCB_Pad, int>(), models, created);

            var pad = (PCB.PcbPad)j1.GetPins()[0].PcbPad;
            var offsets = created.Select(c => ((PCB.PcbComponent)c).Members.OfType<PCB.PcbPad>().Single()).Select(p => (p.X - pad.X, p.Y - pad.Y));
            // The first ring puts four copies on the axes 1000 away, then four on the diagonals,
            // and the ninth copy starts a second ring at 2000 on x.
            Assert.Equal(new[] { (1000, 0), (0, 1000), (-1000, 0), (0, -1000), (1000, 1000), (-1000, 1000), (-1000, -1000), (1000, -1000), (2000, 0) }, offsets);
            Assert.All(created, c => Assert.Equal(pad.Net, ((PCB.PcbComponent)c).Members.OfType<PCB.PcbPad>().Single().Net));
        }

        /// <summary>
        /// Three levels up from the test output folder, next to this file's sources.
        /// </summary>
        private static readonly string SolverData = Path.Combine(AppContext.BaseDirectory, "../../../Part006/Solver");

        [Fact]
        public void APadOnATrackBetweenItsEndsSplitsTheTrackThere()
        {
            // 0.7 A from J9 over 1000 mil of 10 mil P3V3 track (48.5 mOhm) to U1 (0.5 A), 0.2 A on to U2; U1's
            // GND pad sits halfway along the 200 mil wide GND track (2.4 mOhm a half) from J9 to U2.
            File.Copy(Path.Combine(SolverData, "two-loads.json"), Path_("two-loads.json"));
            var simulator = Start("two-loads.json");
            Press("Load set-up", Path.Combine(SolverData, "two-loads.pidc_config"));
            Press("Run");
            var u1 = CsvRow(simulator, "Current:VL_U1");
            // Against the pour case below, U1 is about 0.002 V lower: 0.7 A over the 2.4 mOhm GND
            // half is about 1.7 mV, which is the 0.0017 in column 5.
            Assert.Equal((3.264, 0.0017), (Math.Round(Number(u1[3]), 3), Math.Round(Number(u1[5]), 4)));
            Assert.Equal(3.254, Number(CsvRow(simulator, "Current:VL_U2")[3]), 3);
            // Unlike the sample board, this run ends with Fail as its last message.
            Assert.Equal("Fail", progress.Last().Message);
        }

        [Fact]
        public void APolygonAndATurnedFillJoinTheGroundPadsWithinThem()
        {
            // No GND track: a polygon round J9's and U1's GND pads, a fill turned by 90 degrees round U1's and U2's.
            File.Copy(Path.Combine(SolverData, "pour.json"), Path_("pour.json"));
            var simulator = Start("pour.json");
            Press("Load set-up", Path.Combine(SolverData, "two-loads.pidc_config"));
            Press("Run");
            var rows = new[] { "Current:VL_U1", "Current:VL_U2" }.Select(d => CsvRow(simulator, d)).ToList();
            Assert.Equal(new[] { 3.266, 3.256 }, rows.Select(r => Math.Round(Number(r[3]), 3)));
            // With the pour in place of the GND track, column 5 is zero for both loads.
            Assert.All(rows, r => Assert.Equal(0, Number(r[5]), 6));
        }
    }
}
