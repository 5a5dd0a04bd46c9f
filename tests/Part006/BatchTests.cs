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
        private static readonly string Source = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Host/sample-board.json"));
        private readonly string work = Path.Combine(Path.GetTempPath(), "pdn-batch-" + Guid.NewGuid().ToString("N"));
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private Client client;
        private BatchProcessView view;

        public BatchTests()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            client?.Quit();
            view?.Frm.Dispose();
            SynchronizationContext.SetSynchronizationContext(context);
            if (Directory.Exists(work))
            {
                Directory.Delete(work, true);
            }
        }

        /// <summary>A copy of the board in its own project folder.</summary>
        private string Board(string project)
        {
            var path = Path.Combine(work, project, "board.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(Source, path, true);
            return path;
        }

        private void Open(string board)
        {
            client = new Client { TestMode = true, DataFolder = Path.Combine(work, "data") };
            GlobalVars.Client = client;
            client.OpenBoard(board);
            var assembly = typeof(PDNAnalyzerServerModule).Assembly.Location;
            Host.Program.LoadPlugin(client, assembly);
            view = (BatchProcessView)Host.PanelActions.OpenPanel(client, assembly, typeof(BatchProcessView).FullName + "=" + typeof(BatchProcessPanel).FullName);
        }

        private Button Button(string text) { return All(view.Frm).OfType<Button>().Single(b => b.Text == text); }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private void Click(string text)
        {
            Assert.True(Button(text).Enabled, text + " is disabled");
            Button(text).PerformClick();
            Host.PanelActions.Pump(20);
        }

        [Fact]
        public void DocumentNotificationsSwitchTheBoardAndDisableThePanelWithoutPcb()
        {
            var a = Board("a");
            var b = Board("b");
            Open(a);
            var box = All(view.Frm).OfType<TextBox>().Single();
            Assert.Equal(Path.Combine(work, "a", "PDNAnalyzer_BatchResults"), box.Text);

            Host.PanelActions.Notify(client, view, 3, client.OpenDocument("PCB", b));
            Assert.Equal(Path.Combine(work, "b", "PDNAnalyzer_BatchResults"), box.Text);

            var documentB = client.GetDocumentByPath(b);
            client.CloseDocument(documentB);
            Host.PanelActions.Notify(client, view, 19, documentB);
            Assert.True(view.Frm.Enabled);

            var documentA = client.GetDocumentByPath(a);
            client.CloseDocument(documentA);
            Host.PanelActions.Notify(client, view, 19, documentA);
            Assert.False(view.Frm.Enabled);
        }
    }
}
