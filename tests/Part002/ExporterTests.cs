using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using DXP;
using Melnotro.Ansys.Exporter;
using Melnotro.Ansys.Exporter.Types;
using Xunit;

namespace Tests.Part002
{
    /// <summary>Part 002 through the host stand-in: the plug-in, its export command and its output job.</summary>
    public class ExporterTests : IDisposable
    {
        /// <summary>
        /// Every test and the output job load the plug-in assembly from this one path in the test
        /// output folder.
        /// </summary>
        private static readonly string Plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Melnotro.Ansys.Exporter.dll");
        /// <summary>
        /// A new GUID for each instance means no two tests share or reuse a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "part002-" + Guid.NewGuid().ToString("N"));
        private readonly string board;

        public ExporterTests()
        {
            Directory.CreateDirectory(folder);
            board = Path.Combine(folder, "board.json");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Part002", "board.json"), board);
            PCB.GlobalVars.PCBServer = new PCB.PcbServer();
        }

        public void Dispose() { Directory.Delete(folder, true); }

        /// <summary>A host with the board open and the plug-in loaded, as Host.exe starts.</summary>
        private Client StartHost(bool testMode)
        {
            // The host opens the board first and loads the plug-in second.
            var client = Host.Program.StartClient(board, testMode);
            Host.Program.LoadPlugin(client, Plugin);
            return client;
        }

        private string[] Export()
        {
            var output = Path.Combine(folder, "out.edb");
            // Parameters are separated by '|'. With NoGUIMode, a failure reaches the caller as an
            // exception (see FailureIsRaisedInNoGuiMode). RunCommand itself must also report
            // success.
            Assert.True(StartHost(false).RunCommand("ExportPCBToAnsysEDB", "OutputFileName=" + output + "|NoGUIMode"));
            return File.ReadAllLines(output);
        }

        [Fact]
        public void PluginRegistersTheExportCommand()
        {
            // The command name must resolve to the plug-in's GeneratorModule, not merely to some
            // module.
            Assert.IsType<GeneratorModule>(StartHost(false).FindModuleForCommand("ExportPCBToAnsysEDB"));
        }

        [Fact]
        public void ExportWritesStackNetsPrimitivesPadstacksAndComponents()
        {
            var lines = Export();
            // The first line names the output by its file name only, even though a full path was
            // passed in.
            Assert.Equal("database \"out.edb\"", lines[0]);
            Assert.Contains("material \"copper\" Conductivity=58000000", lines);
            Assert.Contains("material \"FR4_epoxy_Core\" Permittivity=4.5", lines);
            Assert.Contains("layer 1 \"Core\" DielectricLayer thickness=20mil elevation=2mil material=\"FR4_epoxy_Core\"", lines);
            Assert.Contains("net \"B\"", lines);
            // An arc is written inline in a path as "arc CCW around (centre) to (end)".
            Assert.Contains(lines, l => l.StartsWith("path net=\"A\" layer=\"Bottom\" width=4mil") && l.Contains(" arc CCW around (100mil 0mil) to (100mil 10mil)"));
            Assert.Contains("polygon net=\"A\" layer=\"Inner\" closed (55mil 40mil) (45mil 40mil) (45mil 60mil) (55mil 60mil)", lines);
            // In a polygon with arcs, segments are separated by " | " and each restates its start
            // point. A void follows its outline after "; void", and a polygon without a net is
            // written with net="".
            Assert.Contains("polygon net=\"B\" layer=\"Inner\" closed (0mil 0mil) (100mil 0mil) | (100mil 0mil) arc CCW around (100mil 50mil) to (100mil 100mil) | (100mil 100mil) (0mil 0mil)", lines);
            Assert.Contains("polygon net=\"\" layer=\"Top\" closed (0mil 100mil) (50mil 100mil) (50mil 150mil); void closed (20mil 110mil) (30mil 110mil) (30mil 120mil)", lines);
            Assert.Contains("component \"U1\" definition=\"SOT\" placement=\"Bottom\" at (400mil 300mil) rotation=1.5707963267948966 value=\"1uF\" pins=\"U1-1\",\"U1-2\"", lines);
        }

        [Fact]
        public void ExportWithoutFileNameWritesBesideTheBoardInTestMode()
        {
            // In test mode with empty parameters, the command picks its own output path: the
            // board's path with the extension changed, so board.json gives board.edb.
            Assert.True(StartHost(true).RunCommand("ExportPCBToAnsysEDB", ""));
            Assert.Contains("net \"A\"", File.ReadAllLines(Path.ChangeExtension(board, ".edb")));
        }

        [Fact]
        public void FailureIsRaisedInNoGuiMode()
        {
            var client = StartHost(false);
            // The folder "no" is never created, so the write must fail. Assert.Throws matches the
            // exact type, so the plug-in has to throw a plain Exception whose message names the
            // file.
            var ex = Assert.Throws<Exception>(() => client.RunCommand("ExportPCBToAnsysEDB", "OutputFileName=" + Path.Combine(folder, "no", "x.edb") + "|NoGUIMode"));
            Assert.Contains("x.edb", ex.Message);
        }

        [Fact]
        public void OutputJobWritesTheSameEdbBesideTheBoard()
        {
            // The first line names the output file (out.edb here, board.edb for the job), so both
            // files are compared from the second line on.
            var exported = Export().Skip(1);
            // The output job runs on a second host, started in test mode with an empty parameter
            // string, and must return 0.
            Assert.Equal(0, Host.Program.RunOutputJob(Host.Program.StartClient(board, true), Plugin, ""));
            Assert.Equal(exported, File.ReadAllLines(Path.Combine(folder, "board.edb")).Skip(1));
        }

        [Theory]
        [InlineData("", true)]
        [InlineData("/jobs", true)]
        [InlineData("jobs", false)]
        public void OutputFolderFallsBackToTheBoardFolder(string outputFolder, bool boardFolder)
        {
            var host = new OutputJobFactory().CreateHost();
            // The separator is turned into the platform's own before Initialize, whose first
            // argument is null here. An empty folder and the rooted "/jobs" both give the board's
            // folder, while the relative "jobs" is used as given.
            host.Initialize(null, outputFolder.Replace('/', Path.DirectorySeparatorChar), board);
            Assert.Equal(Path.Combine(boardFolder ? folder : "jobs", "board.edb"), host.GetOutputFileName(0));
        }

        [Fact]
        public void PadstacksAreSharedAndBottomPadsMirrored()
        {
            var lines = Export();
            // Splitting a line such as padstack "" def="Via" ... on quotes puts the definition
            // name at index 3. Two unnamed padstacks share Via, and a third, with its own
            // definition, gets Via-1.
            Assert.Equal(new[] { "Via", "Via", "Via-1" }, lines.Where(l => l.StartsWith("padstack \"\"")).Select(l => l.Split('"')[3]));
            // Bottom pads are defined on the top layer and mapped to the bottom (id 3); the pad
            // without a net touches pad 1 and takes its net.
            Assert.Contains("padstack \"U1-1\" def=\"Pad\" net=\"A\" at (390mil 300mil) rotation=0 layers=\"Bottom\"..\"Bottom\" map=3->0", lines);
            Assert.Contains("padstack \"U1-2\" def=\"Pad\" net=\"A\" at (405mil 300mil) rotation=0 layers=\"Bottom\"..\"Bottom\" map=3->0", lines);
            Assert.Contains(lines, l => l.StartsWith("padstackdef \"Pad\" ") && l.EndsWith("; \"Top\" RegularPad Rectangle(20mil 10mil) offset 0mil 0mil rotation 0"));
            // A round hole is drilled at the hole size, whatever hole width the pad keeps.
            Assert.Contains(lines, l => l.StartsWith("padstackdef ") && l.Contains(" hole=Circle(20mil) "));
        }

        [Fact]
        public void TracksJoinEndToEndPerChainAndBranchesStartNewChains()
        {
            Track T(double x1, double y1, double x2, double y2) => new Track { P1 = new Point(x1, y1), P2 = new Point(x2, y2) };
            var a = T(0, 0, 1, 0);
            var b = T(2, 0, 1, 0);
            var c = T(2, 0, 2, 1);
            var branch = T(1, 0, 1, 5);
            // Point (1,0) ends a, b and branch. The chain joins a to b there and goes on to c at
            // (2,0), while branch, the third track at that point, starts a path of its own. The
            // input list is deliberately given out of order.
            var paths = PathUtils.GenerateTrackPaths(new[] { b, c, a, branch });
            Assert.Equal(2, paths.Count);
            var chain = paths.Single(p => p.Count == 3);
            // A chain may come out in either direction, so both orders are accepted.
            Assert.True(chain.SequenceEqual(new[] { a, b, c }) || chain.SequenceEqual(new[] { c, b, a }));
            Assert.Equal(new[] { branch }, paths.Single(p => p.Count == 1));
        }

        [Theory]
        [InlineData("de-DE")]
        public void MilStringsUseADotAndTheBoardOrigin(string culture)
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so getting "12.5mil" shows the formatting does
            // not follow the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                AnsysHelper.OriginX = 1000000;
                AnsysHelper.OriginY = -25000;
                // Traced at 10000 units per mil: 125000 gives 12.5mil. The X form subtracts
                // OriginX, (125000 − 1000000) / 10000 = −87.5. The Y form subtracts OriginY,
                // (125000 + 25000) / 10000 = 15.
                Assert.Equal("12.5mil", AnsysHelper.ToMilStr(125000));
                Assert.Equal("-87.5mil", AnsysHelper.ToMilStrX(125000));
                Assert.Equal("15mil", AnsysHelper.ToMilStrY(125000));
            }
            finally
            {
                // The culture is put back in finally so that later tests on this thread keep their
                // own culture.
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
