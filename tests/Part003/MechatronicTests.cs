using System;
using System.Collections.Generic;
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
    /// <summary>Answers as a licence server that has a licence would; records what was asked.</summary>
    public class FakeLicence : IPlatformLicensingService
    {
        public bool Show, Online, Offline, Succeeds = true;
        public List<string> Calls = new List<string>();
        private bool Call(string name) { Calls.Add(name); return Succeeds; }
        public void Initialize(int productId, int itemId) { }
        public bool IsShowActivate() { return Show; }
        public bool RunActivationWizard() { return Call("Activate"); }
        public bool IsShowDeactivate() { return Show; }
        public bool RunDeactivationWizard() { return Call("Deactivate"); }
        public bool IsShowSNLManager() { return Show; }
        public bool RunSNLWizard() { return Call("SNL"); }
        public void ShowLicenseInfo() { }
        public bool OnlineIsEnabled() { return Online; }
        public bool OnlineIsOffline() { return Offline; }
        public bool OnlineToOffline() { return Call("ToOffline"); }
        public bool OfflineToOnline() { return Call("ToOnline"); }
        public bool IsShowTakeLicenseOffline() { return Show; }
        public bool OnlineLogoff() { return Call("Logoff"); }
        public bool IsShowLogoff() { return Show; }
        public bool OnIdle(out string message) { message = ""; return Call("Idle"); }
        public bool CheckIn() { return Call("CheckIn"); }
        public void Terminate() { Calls.Add("Terminate"); }
    }

    [Collection("Part003")]
    public class MechatronicTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "part003", "Board");
        private readonly Client client = new Client();
        private readonly MechatronicModule module;

        public MechatronicTests()
        {
            GlobalVars.Client = client;
            Open(Path.Combine(Folder, "board.json"));
            module = (MechatronicModule)Host.Program.LoadPlugin(client, typeof(MechatronicModule).Assembly.Location);
        }

        private IServerDocument Open(string path)
        {
            var document = new ServerDocument("PCB", path);
            client.Documents.Add(document);
            client.CurrentView = client.CurrentView ?? new ServerDocumentView(document);
            return document;
        }

        private T Field<T>(string name)
        {
            return (T)typeof(MechatronicModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
        }

        private T Resolve<T>() { return Field<IComponentCompositionService>("_componentCompositionService").Resolve<T>(); }

        private FakeLicence UseFake()
        {
            var fake = new FakeLicence();
            typeof(MechatronicModule).GetField("licenseService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, fake);
            return fake;
        }

        private static string Output(Action action)
        {
            var writer = new StringWriter();
            var old = Console.Out;
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(old); }
            return writer.ToString();
        }

        private bool State(string command, out bool isChecked, out bool visible)
        {
            Assert.True(module.CommandLauncher.GetCommandState(command, client.CurrentView, "", out var enabled, out isChecked, out visible));
            return enabled;
        }

        [Fact]
        public void StartComposesServicesAndSetsDesignChangesPolicy()
        {
            Assert.IsType<SWLicensingService>(Field<IPlatformLicensingService>("licenseService"));
            Assert.Same(module, ((PlatformHostingService)Field<IPlatformHostingService>("_hostingService")).Host);
            Assert.Equal(HostingApplicationType.ECAD, ((UiService)Field<IUiService>("_uiService")).ApplicationType);
            Assert.Equal(PlatformFlavor.SOLIDWORKS, Field<IFlavor>("_flavor").Flavor);
            var policy = (DesignChangesPolicy)Resolve<IDesignChangesPolicy>();
            Assert.False(policy.DetectCopperChanges);
            Assert.True(policy.DetectComponentTypeFree3DModelChange && policy.DetectComponentLockedStateChange);
            Assert.True(policy.IsChangeEnable(DataChangeType.Delete, DataChangeObjectType.Board));
            Assert.False(policy.IsChangeEnable(DataChangeType.Change, DataChangeObjectType.Component));
            Assert.False(policy.IsChangeEnable(DataChangeType.Modify, DataChangeObjectType.ComponentType));
        }

        [Theory]
        [InlineData("ShowLicenseInfo", true, "no licence is active", true)]
        [InlineData("ActivateLicense", true, "activation failed", true)]
        [InlineData("DeactivateLicense", true, "deactivation failed", false)]
        [InlineData("RunSNLWizard", true, "network licence setup failed", false)]
        [InlineData("ShowMechatronicCollaborationWindow", true, "", true)]
        [InlineData("TakeLicenseOffline", false, null, false)]
        [InlineData("Logout", false, null, false)]
        public void CommandsAgainstRefusingLicence(string command, bool run, string message, bool enabled)
        {
            Assert.Equal(enabled, State(command, out _, out var visible));
            Assert.Equal(enabled, visible);
            if (!run) return;
            var output = Output(() => Assert.True(client.RunCommand(command, "")));
            Assert.Contains(message, output);
            Assert.DoesNotContain("[host] panel", output);
            Assert.Equal(command == "ActivateLicense" || command == "DeactivateLicense" ? 1 : 0, client.SecurityManager.Refreshes);
        }

        private static CheckBox Box(IOptionsPage page, string name) { return (CheckBox)page.GetForm().Controls[name + "CheckBox"]; }

        [Fact]
        public void OptionsPageLoadsWritesAndIsCollected()
        {
            var settings = Resolve<IPlatformSettingsService>();
            settings.ExportCopper = true;
            var page = Host.HostActions.OpenOptionsPage(module, "General");
            Assert.True(Box(page, "ExportCopper").Checked && Box(page, "ExportTopAndBottomCopperOnly").Enabled);
            Assert.False(page.GetModified());

            Box(page, "ExportComponentParameters").Checked = true;
            Assert.True(settings.ExportComponentParameters);
            Box(page, "ExportCopper").Checked = false;
            Assert.False(settings.ExportCopper || Box(page, "ExportTopAndBottomCopperOnly").Enabled);
            Assert.True(page.GetModified());

            settings.ExportComponentParameters = false;
            Assert.True(Host.HostActions.CollectOptionsPage(page));
            Assert.True(settings.ExportComponentParameters);
            Assert.False(page.GetModified());
            Assert.Equal(-1, page.GetNotificationCode());
            Assert.Null(module.CreateOptionsPage("Other"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DefaultsClearTheBoxesAgainstTheStoredBaseline(bool stored)
        {
            Resolve<IPlatformSettingsService>().ExportTopAndBottomCopperOnly = stored;
            var page = Host.HostActions.OpenOptionsPage(module, "General");
            page.SetDefaultState();
            Assert.False(Box(page, "ExportTopAndBottomCopperOnly").Checked);
            Assert.Equal(stored, page.GetModified());
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(3, true)]
        [InlineData(4, true)]
        [InlineData(19, true)]
        [InlineData(2, false)]
        public void DocumentNotificationsSetTheCurrentDocument(int code, bool set)
        {
            var other = Open(Path.Combine(Folder, "other.json"));
            client.SendNotification(new DocumentNotification(code, other));
            Assert.Equal(set ? other.GetFileName() : null, ((ProjectService)Field<IProjectService>("projectService")).CurrentDocument);
        }

        [Theory]
        [InlineData("Board", true)]
        [InlineData("Elsewhere", false)]
        public void DocumentCode9SetsTheFocusedBoardOfTheSameProject(string folder, bool set)
        {
            var other = Open(Path.Combine(Path.GetDirectoryName(Folder), folder, "b.json"));
            client.SendNotification(new DocumentNotification(9, other));
            var current = ((ProjectService)Field<IProjectService>("projectService")).CurrentDocument;
            Assert.Equal(set ? client.CurrentView.GetOwnerDocument().GetFileName() : null, current);
        }

        [Fact]
        public void ViewCode7ChecksInAndTerminatesTheLicence()
        {
            var output = Output(() => client.SendNotification(new Notification("melnotro.dxp.view", 7)));
            Assert.Contains("check-in failed", output);
            Assert.Contains("licence server closed", output);
        }

        [Theory]
        [InlineData(false, new[] { "CheckIn", "Terminate" })]
        [InlineData(true, new[] { "Terminate" })]
        public void ViewCode7ChecksInOnlyWithoutOnlineLicensing(bool online, string[] calls)
        {
            var fake = UseFake();
            fake.Online = online;
            client.SendNotification(new Notification("melnotro.dxp.view", 7));
            Assert.Equal(calls, fake.Calls);
        }

        [Fact]
        public void PortalCode1StopsTheIdleLicenceWork()
        {
            var fake = UseFake();
            module.ApplicationIdle();
            Assert.Empty(fake.Calls);
            fake.Online = true;
            module.ApplicationIdle();
            client.SendNotification(new Notification("melnotro.dxp.portal", 1));
            module.ApplicationIdle();
            Assert.Single(fake.Calls);
            client.SendNotification(new Notification("melnotro.dxp.portal", 0));
            module.ApplicationIdle();
            Assert.Equal(2, fake.Calls.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StateFollowsTheLicenceAnswers(bool show)
        {
            var fake = UseFake();
            fake.Show = show;
            fake.Offline = true;
            foreach (var command in new[] { "ActivateLicense", "DeactivateLicense", "RunSNLWizard", "Logout", "TakeLicenseOffline" })
            {
                Assert.Equal(show, State(command, out var isChecked, out var visible));
                Assert.Equal(show, visible);
                Assert.Equal(show && command == "TakeLicenseOffline", isChecked);
            }
        }

        [Theory]
        [InlineData(false, "ToOffline")]
        [InlineData(true, "ToOnline")]
        public void TakeLicenseOfflineToggles(bool offline, string call)
        {
            var fake = UseFake();
            fake.Offline = offline;
            client.RunCommand("TakeLicenseOffline", "");
            Assert.Equal(new[] { call }, fake.Calls);
        }

        [Fact]
        public void SuccessfulLogoutAsksTheHostToQuit()
        {
            UseFake();
            client.RunCommand("Logout", "");
            Assert.Equal(new[] { "Client:QuitFromEDAClient" }, client.SentMessages);
        }

        [Theory]
        [InlineData("Unregister64.exe")]
        [InlineData("Unregister32.exe")]
        public void UnregisterLeavesTheRefusedLicenceAlone(string program)
        {
            var folder = Path.GetDirectoryName(new Uri(typeof(MechatronicModule).Assembly.CodeBase).LocalPath);
            var info = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(folder, program) + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                Assert.Equal("", output);
            }
        }
    }
}
