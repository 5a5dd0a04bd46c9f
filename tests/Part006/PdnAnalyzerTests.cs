/*
 * These tests load the plug-in into the host and check the panels it registers, project options
 * kept between starts, when RunPIDC is offered and what it shows, how document notifications are
 * routed, and whether usage tracking waits for consent. Start quits any running client, starts a
 * new one on a board, points it at this test's data folder and loads the plug-in assembly, so each
 * call begins from a fresh plug-in. Options reads the module's private static options by
 * reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CSharpPlugin;
using DXP;
using EQATEC.Analytics.Monitor;
using PDNAnalyzer;
using PDNAnalyzer.Common;
using PDNAnalyzer.Source_Code;
using Xunit;

// The host API is static (DXP.GlobalVars.Client, the PCB server), so tests that load plug-ins must
// not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Part006
{
    /// <summary>Part 006 loaded as the host loads it: a client, a current board, the plug-in factory.</summary>
    public class PdnAnalyzerTests : IDisposable
    {
        /// <summary>
        /// The sample board is found relative to the test output folder. GetFullPath normalises it
        /// so that it compares equal to the file name the board reports.
        /// </summary>
        private static readonly string Board = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Host/sample-board.json"));
        /// <summary>
        /// Each test gets its own folder, so stored options and the client's options file start
        /// empty.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "pdn-tests-" + Guid.NewGuid().ToString("N"));
        private Client client;

        public void Dispose()
        {
            // The client is shut down before its data folder is deleted.
            client?.Quit();
            if (Directory.Exists(dataFolder))
            {
                Directory.Delete(dataFolder, true);
            }
        }

        private ServerModule Start(string board = null)
        {
            // The client and the PCB server are static, so the old client is shut down first to
            // keep two clients from sharing them.
            client?.Quit();
            client = Host.Program.StartClient(board ?? Board, true);
            // The options that persist between starts are kept under this folder.
            client.DataFolder = dataFolder;
            return (ServerModule)Host.Program.LoadPlugin(client, typeof(PDNAnalyzerServerModule).Assembly.Location);
        }

        private static ServerOptions Options =>
            (ServerOptions)typeof(PDNAnalyzerServerModule).GetProperty("PDNServerOptions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// The panel view is registered once under its constant name, and Commands.MainPanelView
        /// refers to the same object.
        /// </summary>
        [Fact]
        public void StartRegistersThePanelAndKeepsOptionsPerProjectAcrossStarts()
        {
            var module = Start();
            var view = client.GetServerViewFromName(ConstValue.PDNServerPanelName);
            Assert.IsType<CstPIDCServerPanelView>(view);
            Assert.Same(view, Commands.MainPanelView);
            Assert.Contains(view, module.ServerViews);

            // Options are keyed by project path, and an empty path yields no option object.
            Options.GetProjectOption("/p/A.PrjPcb").DefaultConfigFolder = "/configs/a";
            Options.GetProjectOption("/p/B.PrjPcb").DefaultConfigFolder = "/configs/b";
            Assert.Null(Options.GetProjectOption(""));
            // Quitting saves the options, so the next Start reads them back from the data folder.
            client.Quit();

            Start();
            Assert.Equal("/configs/a", Options.GetProjectOption("/p/A.PrjPcb").DefaultConfigFolder);
            Assert.Equal("/configs/b", Options.GetProjectOption("/p/B.PrjPcb").DefaultConfigFolder);
            // A project that was never set gets an empty folder rather than null.
            Assert.Equal("", Options.GetProjectOption("/p/C.PrjPcb").DefaultConfigFolder);
        }

        [Fact]
        public void RunPIDCShowsTheMainPanelWithTheBoardsConnectionGraphic()
        {
            Start();
            // RunCommand returns true once the command is handled.
            Assert.True(client.RunCommand("RunPIDC", ""));

            var view = Commands.MainPanelView;
            Assert.True(view.Frm.Visible);
            Assert.Equal(Board, view.CurrentSimulator.Board.GetState_FileName());
            Assert.Single(view.Frm.Controls.OfType<ConnectionGraphicControl>());
            Assert.True(((ServerPanelView)client.GetServerViewFromName("PDNResultPanel")).Frm.Visible);

            // The board keeps its simulator when the command runs again.
            var simulator = view.CurrentSimulator;
            client.RunCommand("RunPIDC", "");
            Assert.Same(simulator, view.CurrentSimulator);
        }

        /// <summary>
        /// The command state is true only while the current document is a PCB.
        /// </summary>
        [Theory]
        [InlineData("PCB", true)]
        [InlineData("SCH", false)]
        [InlineData(null, false)]
        public void RunPIDCIsEnabledOnlyWhileAPcbDocumentIsCurrent(string kind, bool enabled)
        {
            Start();
            if (kind == null)
            {
                // With a null kind the current document is closed, so no document is current.
                client.CloseDocument(client.GetCurrentView().GetOwnerDocument());
            }
            else
            {
                client.OpenDocument(kind, Path.Combine(dataFolder, "doc." + kind));
            }

            // GetCommandState returns true because the command is known, and the enabled flag
            // comes back through state.
            Assert.True(client.Modules.Last().CommandLauncher.GetCommandState("RunPIDC", client.GetCurrentView(), "", out var state));
            Assert.Equal(enabled, state);
        }

        /// <summary>
        /// Notification code 3 switches the main panel to the notified board's simulator, and the
        /// result panel shares that same simulator.
        /// </summary>
        [Fact]
        public void DocumentNotificationsReachTheMainPanelAndErrorsAreShownNotThrown()
        {
            var other = Path.Combine(dataFolder, "other", "board2.json");
            Directory.CreateDirectory(Path.GetDirectoryName(other));
            // A copy in another folder gives a second board with a different file name to switch
            // to.
            File.Copy(Board, other);
            Start();
            client.RunCommand("RunPIDC", "");

            client.SendNotification(new DocumentNotification(3, client.OpenDocument("PCB", other)));
            Assert.Equal(other, Commands.MainPanelView.CurrentSimulator.Board.GetState_FileName());
            var resultPanel = ((ServerPanelView)client.GetServerViewFromName("PDNResultPanel")).Frm;
            Assert.Same(Commands.MainPanelView.CurrentSimulator, typeof(ResultPanel).GetField("simulator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(resultPanel));

            var error = new StringWriter();
            var stderr = Console.Error;
            // The error is expected on standard error, so it is captured there and the writer is
            // restored even if the send throws.
            Console.SetError(error);
            try
            {
                client.SendNotification(new BrokenNotification());
            }
            finally
            {
                Console.SetError(stderr);
            }

            // The exception message reaching standard error shows the notification was handled and
            // not thrown back to the caller.
            Assert.Contains("broken notification", error.ToString());
        }

        /// <summary>
        /// Tracking needs the exact "ProductImprovement" token; "ProductImprovements" does not
        /// count.
        /// </summary>
        [Theory]
        [InlineData("Updates;ProductImprovement", true)]
        [InlineData("Updates;ProductImprovements", false)]
        public void UsageIsTrackedOnlyWithProductImprovementConsent(string allowed, bool tracked)
        {
            // The consent list is written to the client's options file before the plug-in loads.
            new OptionsStore(Path.Combine(dataFolder, "Options", "Client.ini")).WriteString("Client Preferences", "AllowedNetworkActivity", allowed);
            var before = AnalyticsMonitorFactory.Created.Count;

            Start();
            Assert.Equal(tracked, AnalyticsMonitorFactory.Created.Any(m => m.Status.IsStarted));
            if (!tracked)
            {
                // Without consent, no monitor is even created.
                Assert.Equal(before, AnalyticsMonitorFactory.Created.Count);
            }

            client.Quit();
            // Quitting stops every monitor that was started.
            Assert.DoesNotContain(AnalyticsMonitorFactory.Created, m => m.Status.IsStarted);
        }

        /// <summary>
        /// This notification uses the document code 3, but reading its type throws, which exercises
        /// the error path.
        /// </summary>
        private class BrokenNotification : INotification
        {
            public int GetNotificationCode() { return 3; }
            public string GetNotificationType() { throw new InvalidOperationException("broken notification"); }
            public object GetNotificationData() { return null; }
        }
    }
}
