using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DXP;
using Melnotro.Designer.Mechatronic.Contracts;
using Melnotro.Designer.Mechatronic.Contracts.Composition;
using Melnotro.Designer.Mechatronic.Core;
using Melnotro.Designer.Mechatronic.HostingSW;
using Melnotro.Designer.Mechatronic.Platform;
using Melnotro.Designer.Mechatronic.Solidworks.AD;
using Xunit;

namespace Tests.Part003
{
    public class MechatronicTests
    {
        /// <summary>
        /// The folder name matters: EDP.Workspace.ProjectOf names a board's project after its
        /// folder, so every file under Board belongs to one project.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "part003", "Board");
        /// <summary>
        /// Each instance gets its own data folder so stored options stay apart between tests;
        /// OptionsAreKeptAcrossStarts hands the same folder to a restarted client.
        /// </summary>
        private readonly Client client = new Client { DataFolder = Path.Combine(Path.GetTempPath(), "part003-" + Guid.NewGuid().ToString("N")) };
        private readonly MechatronicModule module;

        public MechatronicTests()
        {
            GlobalVars.Client = client;
            Open(Path.Combine(Folder, "board.json"));
            module = (MechatronicModule)Host.Program.LoadPlugin(client, typeof(MechatronicModule).Assembly.Location);
        }

        private IServerDocument Open(string path)
        {
            // The kind is PCB, which EDP.Document.DM_DocumentKind reports as PWPCB.
            var document = new ServerDocument("PCB", path);
            client.Documents.Add(document);
            // Only the first document opened becomes the current view; later ones are added to the
            // client without taking its place.
            client.CurrentView = client.CurrentView ?? new ServerDocumentView(document);
            return document;
        }

        private T Field<T>(string name)
        {
            // GetField returns null for an unknown name, so a renamed field shows up here as a
            // NullReferenceException. The cast throws if the field holds something other than a T.
            return (T)typeof(MechatronicModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
        }

        /// <summary>
        /// Services the module composed are looked up through its private
        /// _componentCompositionService.
        /// </summary>
        private T Resolve<T>() { return Field<IComponentCompositionService>("_componentCompositionService").Resolve<T>(); }

        private static string Output(Action action)
        {
            var writer = new StringWriter();
            var old = Console.Out;
            // Console.Out is restored in finally even when the action throws, and the captured
            // text is read only after that.
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(old); }
            return writer.ToString();
        }

        private bool State(string command, out bool isChecked, out bool visible)
        {
            // GetCommandState must return true for the command. Its enabled flag is the return
            // value, while checked and visible go out to the caller.
            Assert.True(module.CommandLauncher.GetCommandState(command, client.CurrentView, "", out var enabled, out isChecked, out visible));
            return enabled;
        }

        [Fact]
        public void StartComposesServicesAndSetsDesignChangesPolicy()
        {
            Assert.IsType<SWLicensingService>(Field<IPlatformLicensingService>("licenseService"));
            // The hosting service's Host must be the module object itself.
            Assert.Same(module, ((PlatformHostingService)Field<IPlatformHostingService>("_hostingService")).Host);
            Assert.Equal(HostingApplicationType.ECAD, ((UiService)Field<IUiService>("_uiService")).ApplicationType);
            Assert.Equal(PlatformFlavor.SOLIDWORKS, Field<IFlavor>("_flavor").Flavor);
            var policy = (DesignChangesPolicy)Resolve<IDesignChangesPolicy>();
            // The policy ignores copper changes but watches component 3D-model and locked-state
            // changes. Deleting a board is enabled, while changing a component and modifying a
            // component type are not.
            Assert.False(policy.DetectCopperChanges);
            Assert.True(policy.DetectComponentTypeFree3DModelChange && policy.DetectComponentLockedStateChange);
            Assert.True(policy.IsChangeEnable(DataChangeType.Delete, DataChangeObjectType.Board));
            Assert.False(policy.IsChangeEnable(DataChangeType.Change, DataChangeObjectType.Component));
            Assert.False(policy.IsChangeEnable(DataChangeType.Modify, DataChangeObjectType.ComponentType));
        }

        [Theory]
        [InlineData("ShowLicenseInfo", true, "no licence is active", true)]
        [InlineData("ActivateLicense", true, "activation failed", true)]
        [InlineData("DeactivateLicense", false, null, false)]
        [InlineData("RunSNLWizard", false, null, false)]
        [InlineData("ShowMechatronicCollaborationWindow", true, "", true)]
        [InlineData("TakeLicenseOffline", false, null, false)]
        [InlineData("Logout", false, null, false)]
        public void CommandsAgainstRefusingLicence(string command, bool run, string message, bool enabled)
        {
            // For each command, enabled and visible agree. Commands whose run flag is false are
            // neither enabled nor shown, and the test stops there without running them.
            Assert.Equal(enabled, State(command, out _, out var visible));
            Assert.Equal(enabled, visible);
            if (!run) return;
            var output = Output(() => Assert.True(client.RunCommand(command, "")));
            // The collaboration window expects an empty message, which Contains always finds, so
            // for it only the checks below apply.
            Assert.Contains(message, output);
            Assert.DoesNotContain("[host] panel", output);
            // Refreshes counts security-manager refreshes; of these commands, ActivateLicense is
            // expected to make exactly one and the others none.
            Assert.Equal(command == "ActivateLicense" ? 1 : 0, client.SecurityManager.Refreshes);
        }

        /// <summary>
        /// Controls[key] searches only the form's direct children by name and returns null for an
        /// unknown key, so a missing box shows up as a NullReferenceException at its first use.
        /// </summary>
        private static CheckBox Box(IOptionsPage page, string name) { return (CheckBox)page.GetForm().Controls[name + "CheckBox"]; }

        [Fact]
        public void OptionsPageLoadsWritesAndIsCollected()
        {
            var settings = Resolve<IPlatformSettingsService>();
            settings.ExportCopper = true;
            var page = Host.HostActions.OpenOptionsPage(module, "General");
            // With ExportCopper stored as true, the page loads it checked and enables the
            // top-and-bottom box that depends on it. A freshly loaded page is not modified.
            Assert.True(Box(page, "ExportCopper").Checked && Box(page, "ExportTopAndBottomCopperOnly").Enabled);
            Assert.False(page.GetModified());

            // The settings keep their values until the page is collected, so a cancel keeps them.
            Box(page, "ExportComponentParameters").Checked = true;
            Box(page, "ExportCopper").Checked = false;
            page.SetDefaultState();
            // After SetDefaultState the settings still hold ExportCopper true and
            // ExportComponentParameters false, and the top-and-bottom box is disabled. Because the
            // page now differs from the stored values, it reports modified.
            Assert.False(settings.ExportComponentParameters || !settings.ExportCopper || Box(page, "ExportTopAndBottomCopperOnly").Enabled);
            Assert.True(page.GetModified());

            Box(page, "ExportComponentParameters").Checked = true;
            // Collecting writes the boxes into the settings: ExportCopper, left unchecked, becomes
            // false, and the re-checked ExportComponentParameters becomes true. Afterwards the
            // page is unmodified and its notification code is -1.
            Assert.True(Host.HostActions.CollectOptionsPage(page));
            Assert.False(settings.ExportCopper);
            Assert.True(settings.ExportComponentParameters);
            Assert.False(page.GetModified());
            Assert.Equal(-1, page.GetNotificationCode());
            // Asking for a page named Other gives null.
            Assert.Null(module.CreateOptionsPage("Other"));
        }

        [Fact]
        public void OptionsAreKeptAcrossStarts()
        {
            var page = Host.HostActions.OpenOptionsPage(module, "General");
            Box(page, "ExportComponentParameters").Checked = true;
            Assert.True(Host.HostActions.CollectOptionsPage(page));
            // Quit ends the first client and the second one reuses its data folder. The box
            // checked before must therefore come back from what was stored there, and
            // ExportCopper, never checked in this test, comes back unchecked.
            client.Quit();

            GlobalVars.Client = new Client { DataFolder = client.DataFolder };
            var restarted = (MechatronicModule)Host.Program.LoadPlugin(GlobalVars.Client, typeof(MechatronicModule).Assembly.Location);
            page = Host.HostActions.OpenOptionsPage(restarted, "General");
            Assert.True(Box(page, "ExportComponentParameters").Checked);
            Assert.False(Box(page, "ExportCopper").Checked);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DefaultsClearTheBoxesAgainstTheStoredBaseline(bool stored)
        {
            Resolve<IPlatformSettingsService>().ExportTopAndBottomCopperOnly = stored;
            var page = Host.HostActions.OpenOptionsPage(module, "General");
            // The defaults uncheck the top-and-bottom box in both cases. So the page is modified
            // only when the stored value was true: modification is judged against the stored
            // settings.
            page.SetDefaultState();
            Assert.False(Box(page, "ExportTopAndBottomCopperOnly").Checked);
            Assert.Equal(stored, page.GetModified());
        }

        [Theory]
        [InlineData(19, true)]
        [InlineData(2, false)]
        public void DocumentNotificationsSetTheCurrentDocument(int code, bool set)
        {
            // A second board in the same Board folder; adding it leaves the current view on the
            // first board.
            var other = Open(Path.Combine(Folder, "other.json"));
            // Code 19 makes the notified document's file name the project service's
            // CurrentDocument, while code 2 leaves it null.
            client.SendNotification(new DocumentNotification(code, other));
            Assert.Equal(set ? other.GetFileName() : null, ((ProjectService)Field<IProjectService>("projectService")).CurrentDocument);
        }

        [Theory]
        [InlineData("Board", true)]
        [InlineData("Elsewhere", false)]
        public void DocumentCode9SetsTheFocusedBoardOfTheSameProject(string folder, bool set)
        {
            // b.json goes either into Board, the first board's project folder, or into a sibling
            // folder. With code 9, CurrentDocument becomes the focused view's board (the first one
            // opened) rather than the notified file, and it stays null when b.json lies in the
            // other folder.
            var other = Open(Path.Combine(Path.GetDirectoryName(Folder), folder, "b.json"));
            client.SendNotification(new DocumentNotification(9, other));
            var current = ((ProjectService)Field<IProjectService>("projectService")).CurrentDocument;
            Assert.Equal(set ? client.CurrentView.GetOwnerDocument().GetFileName() : null, current);
        }

        [Fact]
        public void ViewCode7ChecksInAndTerminatesTheLicence()
        {
            // A view notification with code 7 prints both a failed check-in and the licence server
            // closing, so the shutdown still goes ahead after the check-in fails.
            var output = Output(() => client.SendNotification(new Notification("melnotro.dxp.view", 7)));
            Assert.Contains("check-in failed", output);
            Assert.Contains("licence server closed", output);
        }

        [Theory]
        [InlineData("Unregister64.exe")]
        [InlineData("Unregister32.exe")]
        public void UnregisterLeavesTheRefusedLicenceAlone(string program)
        {
            // The unregister programs are looked for in the folder of the plug-in assembly.
            var folder = Path.GetDirectoryName(new Uri(typeof(MechatronicModule).Assembly.CodeBase).LocalPath);
            // They are started through mono without the shell so that both output streams can be
            // redirected.
            var info = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(folder, program) + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                // Both streams are read to their end before WaitForExit. Against the refused
                // licence, each program must exit with 0 and print nothing at all.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                Assert.Equal("", output);
            }
        }
    }
}
