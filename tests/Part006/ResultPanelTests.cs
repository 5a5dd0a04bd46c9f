/*
 * These tests run the result side on a copied fixture folder holding the board, a mesh, a solver
 * CSV and a setup template. Start goes through the host: it loads the plug-in, runs RunPIDC and
 * returns the main panel's simulator. Simulator builds one directly on the board for checks that
 * need no UI. Meshes parses the JSON strings the simulator hands to the board, and Capture swaps a
 * console writer around an action. Every test works on its own copy because loading a CSV rewrites
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CSharpPlugin;
using DXP;
using Newtonsoft.Json.Linq;
using PDNAnalyzer.Source_Code;
using Xunit;

namespace Tests.Part006
{
    /// <summary>
    /// The result side of part 006 as the host runs it: the plug-in loaded on a board with a source
    /// (U1), a resistor (R1) and a load (U2), the result panel shown by RunPIDC, and the solver's
    /// result files (Results/: mesh.json, result.csv) read into the board's simulator.
    /// </summary>
    public class ResultPanelTests : IDisposable
    {
        /// <summary>
        /// The fixture folder is found relative to the test output folder.
        /// </summary>
        private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "../../../Part006/Results");
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pdn-results-" + Guid.NewGuid().ToString("N"));
        private Client client;

        /// <summary>
        /// The whole fixture tree is copied so that rewrites, such as the CSV's semicolons becoming
        /// commas, never touch the originals.
        /// </summary>
        public ResultPanelTests()
        {
            Directory.CreateDirectory(folder);
            // With the board's working folder, whose cache holds the names its export corrected.
            foreach (var file in Directory.GetFiles(Data, "*", SearchOption.AllDirectories))
            {
                // Cutting off Data and its separator keeps each file's path relative, so
                // subfolders such as the cache are rebuilt under the copy.
                var copy = Path.Combine(folder, file.Substring(Data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public void Dispose()
        {
            client?.Quit();
            // The host data folder lies inside this folder, so one recursive delete removes
            // everything the test wrote.
            Directory.Delete(folder, true);
        }

        private string File_(string name) { return Path.Combine(folder, name); }

        private SimulatorManager Start()
        {
            client = Host.Program.StartClient(File_("board.json"), true);
            // The host data folder is set inside the temporary folder so it is removed along with
            // it.
            client.DataFolder = Path.Combine(folder, "host");
            Host.Program.LoadPlugin(client, typeof(PDNAnalyzerServerModule).Assembly.Location);
            client.RunCommand("RunPIDC", "");
            // RunPIDC builds the board's simulator, which is read back through the main panel.
            return Commands.MainPanelView.CurrentSimulator;
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private static PCB.PcbBoard Board(SimulatorManager simulator) { return (PCB.PcbBoard)simulator.Board; }

        private static List<JObject> Meshes(SimulatorManager simulator)
        {
            // The board stores each mesh as a JSON string, so each one is parsed to inspect its
            // name, colours and texts.
            return Board(simulator).Meshes.Select(JObject.Parse).ToList();
        }

        /// <summary>
        /// set is given the replacement writer, and the finally block restores the original even
        /// when the action throws.
        /// </summary>
        private static string Capture(TextWriter original, Action<TextWriter> set, Action action)
        {
            var writer = new StringWriter();
            set(writer);
            try
            {
                action();
            }
            finally
            {
                set(original);
            }

            return writer.ToString();
        }

        [Fact]
        public void ResultPanelShowsFiltersScalesProbesAndMovesTheView()
        {
            var simulator = Start();
            var panel = (ResultPanel)((ServerPanelView)client.GetServerViewFromName("PDNResultPanel")).Frm;
            var nets = Field<ListView>(panel, "netListView");
            var layers = Field<ListView>(panel, "layerListView");
            var min = Field<UITest.RealNumberTextBox>(panel, "minTextBox");
            var max = Field<UITest.RealNumberTextBox>(panel, "maxTextBox");
            Func<string, Button> button = name => Field<Button>(panel, name);

            // A loaded mesh lists its nets (original names, as the working folder's cache maps them) and
            // layers (board names), all checked.
            simulator.LoadMeshFromFile(File_("mesh.json"), true);
            Assert.Equal(new[] { "VIN", "V OUT", "GND" }, nets.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(new[] { "Top Layer", "Inner Plane" }, layers.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.All(nets.Items.Cast<ListViewItem>().Concat(layers.Items.Cast<ListViewItem>()), i => Assert.True(i.Checked));
            Assert.Equal(new[] { "VIN_top_1", "V_OUT_top_1", "GND_inner_plane_1", "ColorLegend" }, Meshes(simulator).Select(m => (string)m["Name"]));
            // In automatic scaling the range runs from 0 to 3.3 over all checked nets and layers.
            Assert.Equal(0, min.TextValue);
            Assert.Equal(3.3, max.TextValue, 6);

            // Unchecking a layer and updating shows the rest, scaled over their own values.
            layers.Items[1].Checked = false;
            button("updateButton").PerformClick();
            Assert.Equal(new[] { "VIN_top_1", "V_OUT_top_1", "ColorLegend" }, Meshes(simulator).Select(m => (string)m["Name"]));
            // With the inner plane hidden, the automatic minimum rises to 3.1, the lowest value
            // left.
            Assert.Equal(3.1, min.TextValue, 6);

            // Current density in A/mm^2: the scale follows the unit, the threshold is converted.
            Field<RadioButton>(panel, "currentDensityRadioButton").Checked = true;
            // Current density is shown first in A/m^2, with a maximum of 5e6.
            Assert.Equal(5e6, max.TextValue, 0);
            Field<UITest.RealNumberTextBox>(panel, "thresholderTextBox").TextValue = 4.5e6;
            // Index 1 is A/mm^2. Both the scale and the threshold are divided by 1e6, so 5e6
            // becomes 5 and 4.5e6 becomes 4.5, and the legend's unit text changes to match.
            Field<ComboBox>(panel, "currentDensityUnitComboBox").SelectedIndex = 1;
            Assert.Equal(5, max.TextValue, 6);
            Assert.Equal(4.5, Field<UITest.RealNumberTextBox>(panel, "thresholderTextBox").TextValue, 6);
            Assert.Equal("A/mm^2", (string)Meshes(simulator).Last()["Texts"].Last()["Text"]);

            // Fly to the vertex above the threshold (V_OUT's first, at 200,0 mil off the origin),
            // in 3D; restoring puts back the view the board had.
            button("view3DButton").PerformClick();
            Assert.True(simulator.Board.GetState_View3D());
            Assert.True(simulator.IsMeshIn3DMode());
            button("buttonFlyTo").PerformClick();
            // Fly-to centres the view on the first vertex above the threshold, and Center works
            // out the midpoint of the view area.
            Assert.Equal(new System.Drawing.Point(12000000, 10000000), Center(simulator.Board.GetState_ViewArea()));
            button("restoreViewButton").PerformClick();
            Assert.False(simulator.Board.GetState_View3D());
            // The board had no view area before, so restoring leaves it empty and turns 3D off.
            Assert.True(simulator.Board.GetState_ViewArea().IsEmpty);

            // A manual range that is no range is refused with a message; the meshes stay.
            Field<RadioButton>(panel, "manualRadioButton").Checked = true;
            // A minimum above the maximum is refused. The message goes to standard error and the
            // meshes shown stay unchanged.
            min.TextValue = 2;
            max.TextValue = 1;
            var shown = Board(simulator).Meshes.ToList();
            var error = Capture(Console.Error, Console.SetError, () => button("updateButton").PerformClick());
            Assert.Contains("The scale min and max values are invalid", error);
            Assert.Equal(shown, Board(simulator).Meshes);

            // The unit after a number is no prefix: "4 A/mm^2" is 4.
            max.Text = "4 A/mm^2";
            button("updateButton").PerformClick();
            Assert.Equal("4.000", (string)Meshes(simulator).Last()["Texts"][7]["Text"]);

            // Probe: each picked point shows the value under it in the next prompt.
            Field<RadioButton>(panel, "voltageRadioButton").Checked = true;
            Field<RadioButton>(panel, "autoRadioButton").Checked = true;
            button("updateButton").PerformClick();
            // The board hands out queued points as picks. The first lies on VIN; the second lies
            // off every mesh, after which probing stops.
            Board(simulator).ChosenLocations.Enqueue(new System.Drawing.Point(10500000, 10500000));
            Board(simulator).ChosenLocations.Enqueue(new System.Drawing.Point(50000000, 50000000));
            // prompts[1] follows the first pick and reports the value under it, while prompts[2]
            // is the prompt shown again.
            var prompts = Capture(Console.Out, Console.SetOut, () => button("probeButton").PerformClick()).Split('\n');
            Assert.Contains("Voltage : 3.275V, VIN; Location: (0, 0, 1); Name: VIN_top_1", prompts[1]);
            Assert.Contains("Click to get mesh information", prompts[2]);

            button("clearMeshButton").PerformClick();
            Assert.Empty(Board(simulator).Meshes);
        }

        /// <summary>
        /// The setup template names the source and the load, and the CSV gives their results. The
        /// graphic draws a pass mark in green and a fail mark in red beside each label.
        /// </summary>
        [Fact]
        public void ConnectionGraphicShowsSourceAndLoadResultsWithPassOrFailMarks()
        {
            var simulator = Start();
            Assert.True(simulator.LoadFromTemplate(File_("setup.pidc_config")));
            simulator.LoadCSVFile(File_("result.csv"));

            var graphic = Commands.MainPanelView.Frm.Controls.OfType<PDNAnalyzer.ConnectionGraphicControl>().Single();
            Assert.Equal("U1", graphic.SourceDesignator);
            Assert.Equal(new[] { "VIN", "V OUT" }, graphic.PowerNets);
            Assert.True(graphic.DrawResult);

            // The source (1 A of at most 2 A) passes: green; the load (3.05 V under 3.1 V) fails: red.
            using (var bitmap = new System.Drawing.Bitmap(graphic.Width, graphic.Height))
            {
                graphic.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, graphic.Width, graphic.Height));
                Func<string, System.Drawing.Color> markAt = name =>
                {
                    var label = Field<Label>(graphic, name);
                    // The mark is sampled one label-height to the right of the label, at its
                    // vertical middle.
                    return bitmap.GetPixel(label.Right + label.Height, label.Top + label.Height / 2);
                };
                Assert.Equal(System.Drawing.Color.Green.ToArgb(), markAt("srcCompLabel").ToArgb());
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), markAt("loadGraphicLabel").ToArgb());
            }

            // A double-click on the source or the load lists it with its result.
            using (var source = new PDNAnalyzer.Dialogs.SourcePropertyDialog(simulator))
            using (var load = new PDNAnalyzer.Dialogs.LoadPropertyDialog(simulator))
            {
                var sourceRow = source.Controls.OfType<DataGridView>().Single().Rows[0];
                Assert.Equal("U1", sourceRow.Cells["Component"].Value);
                Assert.Equal(true, sourceRow.Cells["Pass"].Value);
                Assert.Equal(false, load.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Pass"].Value);
            }
        }

        /// <summary>
        /// This simulator is built straight on the board file, so these tests need neither a client
        /// panel nor RunPIDC.
        /// </summary>
        private SimulatorManager Simulator()
        {
            return new SimulatorManager(PCB.IPCB_ServerInterfaceHelper.LoadPCBBoardByPath(PCB.GlobalVars.PCBServer, File_("board.json")));
        }

        /// <summary>
        /// LoadCSVFile rewrites the file with commas. The source sums its pin currents and keeps
        /// the largest one; the load keeps its lowest pin voltage.
        /// </summary>
        [Fact]
        public void CsvReadersTakeSemicolonsCarryDeviceNamesAndDropShortRows()
        {
            var simulator = Simulator();
            Assert.True(simulator.LoadFromTemplate(File_("setup.pidc_config")));
            var source = simulator.SourceCompModels.Single();
            var load = simulator.LoadCompModels.Single();
            simulator.LoadCSVFile(File_("result.csv"));

            // The source's two pin rows: total and largest pin current; the file is now in commas.
            Assert.Equal(3.3, source.ResultData.Voltage);
            // The two pin rows add up to 1.0 A, and 0.75 A is the larger of them.
            Assert.Equal(1.0, source.ResultData.Current, 9);
            Assert.Equal(0.75, source.ResultData.PinMaxCurrent);
            Assert.DoesNotContain(";", File.ReadAllText(File_("result.csv")));
            // The load's lowest pin voltage, with the drops of its first row.
            Assert.Equal(new[] { 3.05, 0.15, 0.05 }, new[] { load.ResultData.Voltage, load.ResultData.VoltageDropOnPower, load.ResultData.VoltageDropOnGround });

            // A row short of fields is dropped.
            File.WriteAllText(File_("pins.csv"), "Virtual;Pin;Component;Pin\nVS_U1;1;U1;1\nVS_U1;2;U1\nVL_U2;1;U2;1\n");
            var rows = new PDNAnalyzer.Data.CsvPin2PinResult(File_("pins.csv")).Pin2Pins;
            Assert.Equal(new[] { "VS_U1.1=U1.1", "VL_U2.1=U2.1" }, rows.Select(r => r.VirtualComponentDesignator + "." + r.VirtualPinDesignator + "=" + r.ComponentDesignator + "." + r.PinDesignator));
        }

        /// <summary>
        /// A device is written as "kind:name". Without a colon the whole text is the name, and only
        /// the Vrm and source kinds count as supplies.
        /// </summary>
        [Theory]
        [InlineData("Vrm:VS_U1", "VS_U1", true)]
        [InlineData("source:S1", "S1", true)]
        [InlineData("Current:VL_U2", "VL_U2", false)]
        [InlineData("U3", "U3", false)]
        public void CsvDeviceIsKindAndName(string device, string name, bool supply)
        {
            var item = new PDNAnalyzer.Data.VoltCurrentItem { DeviceType = device };
            Assert.Equal(name, item.GetCompName());
            Assert.Equal(supply, item.IsPowerSupply());
        }

        /// <summary>Colours of VIN's first two vertices (3.3 V, 3.2 V; 1e6, 4e6 A/m^2) and the legend's last label and unit.</summary>
        [Theory]
        [InlineData(true, false, 0, 0, CurrentDensityUnit.APerM2, 0xFFCB0000u, 0xFFDB1E00u, "3.300", "V")]
        [InlineData(true, true, 0, 6.6, CurrentDensityUnit.APerM2, 0xFF00CC00u, 0xFF00D30Fu, "6.600", "V")]
        [InlineData(false, false, 0, 0, CurrentDensityUnit.APerM2, 0xFFFFC000u, 0xFFD91A00u, "5.000M", "A/m^2")]
        [InlineData(false, true, 0, 4, CurrentDensityUnit.APerMM2, 0xFFFA5D00u, 0xFFCB0000u, "4.000", "A/mm^2")]
        public void MeshColoursFollowTheScaleAndTheLegendTheUnit(bool voltage, bool manual, double min, double max, CurrentDensityUnit unit,
            uint first, uint second, string lastLabel, string unitText)
        {
            // Nets are given by their corrected names and layers by their layer-file names. Manual
            // scaling from 0 to 6.6 shifts VIN's colours away from the automatic scale. Skip(7)
            // leaves the top legend label and the unit.
            var simulator = Simulator();
            simulator.LoadMeshFromFile(File_("mesh.json"), voltage);
            simulator.FilterMeshResult(new[] { "VIN", "V_OUTn2", "GND" }, new[] { "TOP", "INNER_PLANE" }, voltage, manual, min, max, unit);
            var meshes = Meshes(simulator);
            Assert.Equal(new[] { first, second }, meshes[0]["Colors"].Take(2).Select(c => (uint)c));
            var texts = meshes.Last()["Texts"].Select(t => (string)t["Text"]).ToList();
            Assert.Equal(new[] { lastLabel, unitText }, texts.Skip(7));
        }

        /// <summary>
        /// The threshold is converted when the unit changes. For example, 2e6 A/m^2 is 2 A/mm^2,
        /// and since one square mil is 6.4516e-4 mm^2, 1 A/mm^2 is 6.4516e-4 A/mil^2.
        /// </summary>
        [Theory]
        [InlineData(CurrentDensityUnit.APerM2, CurrentDensityUnit.APerMM2, 2e6, 2)]
        [InlineData(CurrentDensityUnit.APerMM2, CurrentDensityUnit.APerMil2, 1, 6.4516e-4)]
        public void ThresholdFollowsTheUnitChange(CurrentDensityUnit from, CurrentDensityUnit to, double value, double expected)
        {
            var simulator = Simulator();
            // The first call sets the starting unit and the second changes it. With empty net and
            // layer lists, only the unit matters.
            simulator.FilterMeshResult(new string[0], new string[0], false, false, 0, 0, from);
            simulator.FilterMeshResult(new string[0], new string[0], false, false, 0, 0, to);
            Assert.Equal(expected, simulator.GetCurrentDensityUnitValue(value), 9);
        }

        /// <summary>
        /// Layer-file names match the board's layers without regard to case, and unknown names pass
        /// through unchanged.
        /// </summary>
        [Theory]
        [InlineData("top", "Top Layer")]
        [InlineData("BOTTOM", "Bottom Layer")]
        [InlineData("INNER_PLANE", "Inner Plane")]
        [InlineData("mechanical", "mechanical")]
        public void OdbLayerNamesMapToTheBoardsLayers(string odbName, string layerName)
        {
            var simulator = Simulator();
            Assert.Equal(layerName, simulator.GetLayerName(odbName));
            // The reverse mapping is compared in lower case because the case of the returned name
            // is not fixed.
            Assert.Equal(odbName.ToLowerInvariant(), simulator.GetODBLayerName(layerName).ToLowerInvariant());
        }

        private static System.Drawing.Point Center(System.Drawing.Rectangle r)
        {
            // Integer division rounds each half-size down, so an odd width or height puts the
            // centre one unit toward the top-left.
            return new System.Drawing.Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }
    }
}
