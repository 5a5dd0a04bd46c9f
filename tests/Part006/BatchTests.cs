using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CSharpPlugin;
using DXP;
using PDNAnalyzer.Source_Code;
using Xunit;

namespace Tests.Part006
{
    /// <summary>
    /// The batch panel opened in the host stand-in as the host opens a panel, worked through its
    /// form's buttons as a user does, on the UI thread's WinForms context as in the host.
    /// </summary>
    public class BatchTests : IDisposable
    {
        /// <summary>
        /// The path climbs four levels from the test output folder to the stub host's sample board,
        /// and PdnBoard sits beside that board.
        /// </summary>
        private static readonly string Source = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Host/sample-board.json"));
        private static readonly string PdnBoard = Path.Combine(Path.GetDirectoryName(Source), "pdn-board.json");
        /// <summary>
        /// One work folder per test instance holds the project folders, the copied set-ups, the
        /// host's data folder and every output.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "pdn-batch-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The context the test thread had on entry, which Dispose puts back.
        /// </summary>
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private Client client;
        private BatchProcessView view;

        public BatchTests()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            // Both are null-checked because a test may fail before Open has set them.
            client?.Quit();
            view?.Frm.Dispose();
            SynchronizationContext.SetSynchronizationContext(context);
            if (Directory.Exists(work))
            {
                Directory.Delete(work, true);
            }
        }

        /// <summary>A copy of the board in its own project folder.</summary>
        private string Board(string project, string source = null)
        {
            // The project name becomes the folder. Since EDP.Workspace.ProjectOf names a board's
            // project after its folder, boards copied under a and b belong to different projects.
            var path = Path.Combine(work, project, "board.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(source ?? Source, path, true);
            return path;
        }

        /// <summary>The panel opened with the board, or with another document current when one is given.</summary>
        private void Open(string board, string current = null)
        {
            // The host starts in test mode, and its data folder is moved under work before the
            // plug-in loads.
            client = Host.Program.StartClient(board, true);
            client.DataFolder = Path.Combine(work, "data");
            var assembly = typeof(PDNAnalyzerServerModule).Assembly.Location;
            Host.Program.LoadPlugin(client, assembly);
            if (current != null)
            {
                // When a current document is given, a schematic sheet is opened after the board,
                // so the panel opens with that sheet rather than the board in front.
                client.OpenDocument("SCH", current);
            }
            // The panel is requested as the view type's full name, then "=", then the panel type's
            // full name.
            view = (BatchProcessView)Host.PanelActions.OpenPanel(client, assembly, typeof(BatchProcessView).FullName + "=" + typeof(BatchProcessPanel).FullName);
        }

        private Button Button(string text) { return Host.PanelActions.All(view.Frm).OfType<Button>().Single(b => b.Text == text); }

        private ListView List { get { return Host.PanelActions.All(view.Frm).OfType<ListView>().Single(); } }

        /// <summary>
        /// Set-ups are matched by their bare name, such as "light", and a name that is absent gives
        /// null.
        /// </summary>
        private BatchItemModel Item(string name) { return view.BatchItemModels.SingleOrDefault(i => i.ConfigFileName == name); }

        /// <summary>
        /// The result text is the row's second column.
        /// </summary>
        private string Result(string name) { return List.Items.Cast<ListViewItem>().Single(r => r.Text == name).SubItems[1].Text; }

        private string Setup(string name) { return Path.Combine(work, "setups", name + ".pidc_config"); }

        private void Click(string text, params string[] rows)
        {
            foreach (ListViewItem row in List.Items)
            {
                // Every row's selection is rewritten: named rows are selected and all others
                // deselected, so passing no names clears the selection.
                row.Selected = rows.Contains(row.Text);
            }

            // The button must be enabled before it is clicked, and messages are pumped afterwards
            // so that work it posted gets to run.
            Assert.True(Button(text).Enabled, text + " is disabled");
            Button(text).PerformClick();
            Host.PanelActions.Pump(20);
        }

        /// <summary>Picks the set-ups in the file dialog that Import shows, as the user does.</summary>
        private void Import(params string[] names)
        {
            // The paths are queued before the click because the file dialog opens inside the
            // Import handler.
            Host.PanelPresses.AnswerFileDialog(names.Select(Setup).ToArray());
            Click("Import");
        }

        private void WaitForTheBatch()
        {
            var watch = Stopwatch.StartNew();
            // IsAbleToRun turns true again when the batch ends. The loop gives up after 60 seconds
            // without failing, leaving the later assertions to catch a batch that never ended, and
            // one more pump follows either way.
            while (!view.IsAbleToRun && watch.Elapsed.TotalSeconds < 60)
            {
                Host.PanelActions.Pump(20);
            }

            Host.PanelActions.Pump(50);
        }

        /// <summary>The set-up files and the board, the panel opened on it with results going to out/.</summary>
        private void OpenWithSetups()
        {
            Directory.CreateDirectory(Path.Combine(work, "setups"));
            // The set-ups are copied from tests/Part006/Batch, which is found from the stub host
            // folder, so runs only ever touch the copies.
            foreach (var file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(Source), "..", "..", "tests", "Part006", "Batch")))
            {
                File.Copy(file, Path.Combine(work, "setups", Path.GetFileName(file)));
            }

            // The PDN board goes into project a, and the panel's only text box, the output folder,
            // is pointed at work/out.
            Open(Board("a", PdnBoard));
            Host.PanelActions.All(view.Frm).OfType<TextBox>().Single().Text = Path.Combine(work, "out");
        }

        /// <summary>A cache in the set-up's result folder as a finished run leaves it.</summary>
        private void Cache(string name, string checkSum, string result)
        {
            var folder = Path.Combine(work, "out", name);
            Directory.CreateDirectory(folder);
            // The cache records the checksum of the set-up the results came from, the result text,
            // and the mesh and CSV paths inside the result folder.
            File.WriteAllText(Path.Combine(folder, "PDNAnalyzer.odbcache"), "{ \"ConfigCheckSum\": \"" + checkSum + "\", \"ResultString\": \"" + result
                + "\", \"MeshFile\": \"" + folder + "/Mesh.json\", \"CsvFile\": \"" + folder + "/Result.csv\" }");
        }

        [Fact]
        public void ImportAddsEachSetupOnceAndReusesCachedResultsOfTheSameSetup()
        {
            OpenWithSetups();
            // light's cache carries the MD5 of its current set-up file, while heavy's carries a
            // different string. Only light's cache matches.
            Cache("light", DXP.Utils.GetFileMD5Hash(Setup("light")), "Pass");
            Cache("heavy", "an earlier set-up", "Fail");

            // unknown has no set-up file, and light is imported twice. The list ends up with each
            // existing set-up exactly once, in the order of first import.
            Import("light", "unknown", "noload");
            Import("heavy", "light");

            Assert.Equal(new[] { "light", "noload", "heavy" }, List.Items.Cast<ListViewItem>().Select(r => r.Text));
            Assert.All(List.Items.Cast<ListViewItem>(), r => Assert.True(r.Checked));
            // light takes Pass and its mesh path from the cache. heavy's stale cache is ignored,
            // leaving the result empty and MeshFile null.
            Assert.Equal("Pass", Result("light"));
            Assert.Equal(Path.Combine(work, "out", "light", "Mesh.json"), Item("light").MeshFile);
            Assert.Equal("", Result("heavy"));
            Assert.Null(Item("heavy").MeshFile);
        }

        [Fact]
        public void RunSimulatesEachEnabledSetupInItsOwnFolderPastAnInvalidOne()
        {
            OpenWithSetups();
            // off is a copy of light, imported fourth and unchecked, so the run skips it. Results
            // go to work/results instead of out.
            File.Copy(Setup("light"), Setup("off"));
            Import("light", "noload", "heavy", "off");
            List.Items[3].Checked = false;
            Host.PanelActions.All(view.Frm).OfType<TextBox>().Single().Text = Path.Combine(work, "results");

            Click("Run");
            // While the batch runs, both Run and Import are disabled.
            Assert.False(Button("Run").Enabled);
            Assert.False(Button("Import").Enabled);
            WaitForTheBatch();

            Assert.Equal("Pass", Result("light"));
            Assert.Equal("Fail", Result("heavy"));
            // noload's problem is reported in its own result text, and the batch still goes on to
            // heavy after it.
            Assert.Equal("noload sets no source or no load.", Result("noload"));
            Assert.Equal("", Result("off"));
            // Only set-ups that actually ran get a folder named after them. noload, being invalid,
            // and off, being unchecked, get none.
            Assert.Equal(new[] { "heavy", "light" }, Directory.GetDirectories(Path.Combine(work, "results")).Select(Path.GetFileName).OrderBy(n => n));
            // The CSV lies in a Results subfolder of the set-up's own folder.
            Assert.Equal(Path.Combine(work, "results", "heavy", "Results", "VoltageCurrent.csv"), Item("heavy").CsvFile);
            Assert.True(Item("light").ResultFileExisted && Item("heavy").ResultFileExisted);
            Assert.Equal(100, Host.PanelActions.All(view.Frm).OfType<ProgressBar>().Single().Value);
            Assert.True(Button("Run").Enabled);
            Assert.False(Button("Cancel").Enabled);
        }

        [Fact]
        public void CancelStopsTheRunningSetupAndTheRestWhileDocumentNotificationsWait()
        {
            OpenWithSetups();
            var other = Board("b", PdnBoard);
            Import("light", "heavy");
            var solving = false;
            // solving turns true once light's simulator reports StartSolver, so the later Cancel
            // lands while the solver is running.
            Item("light").Simulator.SimulationProgressChanged += (s, e) => solving |= e.Status == ProgressStatus.StartSolver;
            // PDN_SOLVER_DELAY_MS is set to 20000 for this test only and cleared again in finally.
            Environment.SetEnvironmentVariable("PDN_SOLVER_DELAY_MS", "20000");
            try
            {
                Click("Run");
                var watch = Stopwatch.StartNew();
                while (!solving && watch.Elapsed.TotalSeconds < 30)
                {
                    Host.PanelActions.Pump(20);
                }

                // A code-3 notification for a second board arrives mid-run and leaves the output
                // folder at work/out. In
                // DocumentNotificationsSwitchTheBoardAndDisableThePanelWithoutPcb, the same code
                // switches the folder.
                Host.PanelActions.Notify(client, view, 3, client.OpenDocument("PCB", other));
                Assert.Equal(Path.Combine(work, "out"), Host.PanelActions.All(view.Frm).OfType<TextBox>().Single().Text);
                Assert.True(Button("Cancel").Enabled);
                Click("Cancel");
                Assert.False(Button("Cancel").Enabled);
                WaitForTheBatch();
                // The whole span from Run to the end of the batch must stay under 15 seconds, well
                // short of the 20000 set in PDN_SOLVER_DELAY_MS. No melnotro_plugin_AMD64 process
                // may be left behind.
                Assert.True(watch.Elapsed.TotalSeconds < 15);
                Assert.Empty(Process.GetProcessesByName("melnotro_plugin_AMD64"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PDN_SOLVER_DELAY_MS", null);
            }

            // light is marked cancelled and has no result file. heavy never starts, so it has an
            // empty result and no output folder.
            Assert.Equal("Simulation cancelled", Result("light"));
            Assert.Equal("", Result("heavy"));
            Assert.False(Item("light").ResultFileExisted);
            Assert.False(Directory.Exists(Path.Combine(work, "out", "heavy")));
        }

        [Fact]
        public void ViewResultShowsTheSetupsResultsInTheMainAndResultPanels()
        {
            OpenWithSetups();
            Import("light", "noload");
            Click("Run");
            WaitForTheBatch();

            // Standard error is captured around the click on noload, which has no results, and
            // restored in finally.
            var error = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(error);
            try
            {
                Click("View Result", "noload");
            }
            finally
            {
                Console.SetError(stderr);
            }

            Assert.Contains("No result files to load.", error.ToString());
            // For a set-up without results, the main panel stays hidden.
            Assert.False(Commands.MainPanelView.Frm.Visible);

            Click("View Result", "light");
            Assert.True(Commands.MainPanelView.Frm.Visible);
            // The main panel shows the very simulator object of the chosen row, not a copy of it.
            Assert.Same(Item("light").Simulator, Commands.MainPanelView.CurrentSimulator);
            // The result panel is found by its server view name, and one of its lists must show
            // the nets VIN, VOUT and GND in that order.
            var resultPanel = ((ServerPanelView)client.GetServerViewFromName("PDNResultPanel")).Frm;
            Assert.True(resultPanel.Visible);
            var nets = Host.PanelActions.All(resultPanel).OfType<ListView>().Select(l => l.Items.Cast<ListViewItem>().Select(i => i.Text)).ToList();
            Assert.Contains(nets, l => l.SequenceEqual(new[] { "VIN", "VOUT", "GND" }));

            // A run from the main panel is no batch run: its results are shown on the board.
            var board = (PCB.PcbBoard)Item("light").Simulator.Board;
            // Clearing the board's meshes first means any meshes seen after the main panel's Run
            // come from that run; Press waits up to a minute for it.
            Host.PanelActions.All(resultPanel).OfType<Button>().Single(b => b.Text == "Clear").PerformClick();
            Assert.Empty(board.Meshes);
            Host.PanelPresses.Press(Host.PanelActions.All(Commands.MainPanelView.Frm).OfType<Button>().Single(b => b.Text == "Run"), TimeSpan.FromMinutes(1));
            Assert.NotEmpty(board.Meshes);
        }

        [Fact]
        public void RemoveReloadClearAndTheOutputFolderChangeTheBatch()
        {
            OpenWithSetups();
            Cache("light", DXP.Utils.GetFileMD5Hash(Setup("light")), "Pass");
            Cache("heavy", DXP.Utils.GetFileMD5Hash(Setup("heavy")), "Fail");
            Import("light", "heavy", "noload");
            // Simulators are recorded by position so the test can tell which rows Reload replaces.
            var simulators = view.BatchItemModels.Select(i => i.Simulator).ToList();

            // A trailing space changes the MD5 of heavy and noload, while light stays unchanged.
            File.AppendAllText(Setup("heavy"), " ");
            File.AppendAllText(Setup("noload"), " ");
            Click("Reload", "light", "heavy", "noload");
            // After Reload, light keeps its cached Pass and its simulator. heavy's cache no longer
            // matches, so its result clears, it gets a new simulator and MeshFile becomes empty
            // rather than null. noload keeps its simulator and an empty result.
            Assert.Equal(new[] { "Pass", "", "" }, List.Items.Cast<ListViewItem>().Select(r => r.SubItems[1].Text));
            Assert.Equal(new[] { true, false, true }, view.BatchItemModels.Select((i, n) => i.Simulator == simulators[n]));
            Assert.Equal("", Item("heavy").MeshFile);

            Click("Remove", "light", "noload");
            Assert.Equal(new[] { "heavy" }, List.Items.Cast<ListViewItem>().Select(r => r.Text));
            // Once the selected rows are removed nothing is left selected, so Remove is disabled.
            Assert.False(Button("Remove").Enabled);

            Host.PanelActions.All(view.Frm).OfType<TextBox>().Single().Text = Path.Combine(work, "elsewhere");
            // Typing in the box updates ResultOutputFolder immediately.
            Assert.Equal(Path.Combine(work, "elsewhere"), view.ResultOutputFolder);
            Click("Clear");
            Assert.Empty(List.Items);
            // Clear empties both the list and the models behind it.
            Assert.Empty(view.BatchItemModels);
        }

        [Fact]
        public void DocumentNotificationsSwitchTheBoardAndDisableThePanelWithoutPcb()
        {
            var a = Board("a");
            var b = Board("b");
            Open(a);
            var box = Host.PanelActions.All(view.Frm).OfType<TextBox>().Single();
            // The default output folder is PDNAnalyzer_BatchResults inside the current board's
            // folder.
            Assert.Equal(Path.Combine(work, "a", "PDNAnalyzer_BatchResults"), box.Text);

            // A code-3 notification with board b opened switches the output folder to b's.
            Host.PanelActions.Notify(client, view, 3, client.OpenDocument("PCB", b));
            Assert.Equal(Path.Combine(work, "b", "PDNAnalyzer_BatchResults"), box.Text);

            var documentB = client.GetDocumentByPath(b);
            // Closing b while a is still open leaves the panel enabled. Closing a, the last board,
            // disables it.
            client.CloseDocument(documentB);
            Host.PanelActions.Notify(client, view, 19, documentB);
            Assert.True(view.Frm.Enabled);

            var documentA = client.GetDocumentByPath(a);
            client.CloseDocument(documentA);
            Host.PanelActions.Notify(client, view, 19, documentA);
            Assert.False(view.Frm.Enabled);
        }

        [Fact]
        public void APanelOpenedWithoutABoardWaitsDisabledForOne()
        {
            var a = Board("a");
            // Opened with a schematic sheet in front instead of the board, the panel starts
            // disabled.
            Open(a, Path.Combine(work, "a", "sheet.SchDoc"));
            Assert.False(view.Frm.Enabled);

            // A code-3 notification for the board enables the panel and sets its output folder
            // under project folder a.
            Host.PanelActions.Notify(client, view, 3, client.OpenDocument("PCB", a));
            Assert.True(view.Frm.Enabled);
            Assert.Equal(Path.Combine(work, "a", "PDNAnalyzer_BatchResults"), Host.PanelActions.All(view.Frm).OfType<TextBox>().Single().Text);
        }
    }
}
