/*
 * Server module that connects the SOLIDWORKS connector to the ECAD host client. The constructor
 * composes services with MEF from assemblies beside this DLL, initialises the licensing, hosting
 * and UI services, sets which design changes are detected or allowed, and loads the export
 * settings. Commands registered in InitializeCommands call the licensing and UI services through a
 * wrapper that shows any exception in a message box before rethrowing it. Notifications keep the
 * project's current document in step with the host, release the COM objects they carry, and save
 * the settings on quit. A portal notification sets a flag that idle processing reads before it
 * polls the licence service.
 */
using Melnotro.Designer.Mechatronic.Contracts;
using Melnotro.Designer.Mechatronic.Contracts.Composition;
using Melnotro.Designer.Mechatronic.Platform;
using DXP;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;


namespace Melnotro.Designer.Mechatronic.Solidworks.AD
{
  /// <summary>
  /// AutoDispatch exposes the class to COM clients through IDispatch only, for late-bound calls.
  /// </summary>
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  public class MechatronicModule : ServerModule
  {
        /// <summary>
        /// Passed together to licenseService.Initialize in the constructor.
        /// </summary>
        const int SWLicensingADProductId = 169;
        const int SWLicensingADItemId = 169;
        /// <summary>
        /// Used as the server name given to the base class and as the key of the options store that
        /// settings are read from and written to.
        /// </summary>
        const string ServerName = "MechatronicSW";
        const string SettingsSection = "General";
        /// <summary>
        /// Set by portal notifications, true when code 1 arrives; while true, idle processing skips
        /// licence polling.
        /// </summary>
        private bool noPortal = false;


        [Import] private IPlatformLicensingService licenseService;
        [Import] private IPlatformHostingService _hostingService;
        /// <summary>
        /// Read by the activation commands to decide whether the host's security manager refreshes
        /// its licence data.
        /// </summary>
        [Import] private IFlavor _flavor = null;
        [Import] private IAdUiService _adUiService;
        [Import] private IUiService _uiService;
        [Import] private IProjectService projectService;
        /// <summary>
        /// Resolves further services and satisfies imports on objects created later, such as
        /// options forms.
        /// </summary>
        [Import] IComponentCompositionService _componentCompositionService;

        public MechatronicModule(IClient client) : base(client, ServerName)
        {
            // Assigned before composition and before any service is initialised.
            PlatformStrings.PlatformName = "SOLIDWORKS";
            PlatformStrings.ProductName = "Connector";

            // Imports must be satisfied before any service field is used; every following call
            // dereferences an imported field.
            var composition = Compose();
            composition.SatisfyImportsOnce(this);
            licenseService.Initialize(SWLicensingADProductId, SWLicensingADItemId);

            _hostingService.Initialize(this);
            _adUiService.Initialize(null);
            _uiService.Initialize(HostingApplicationType.ECAD);

            // Both calls resolve through _componentCompositionService, which is set only by
            // SatisfyImportsOnce above, so they cannot move ahead of it.
            SetDesignChangesPolicies();
            LoadSettings();
        }

        /// <summary>
        /// Builds a container from the plug-in's own folder rather than the host's, so the listed
        /// assemblies must sit beside this one. Throws when resolving the composition service
        /// throws.
        /// </summary>
        private IComponentCompositionService Compose()
        {
            var catalog = new AggregateCatalog();
            string directoryName = AssemblyDirectory;
            catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(directoryName, "Melnotro.Designer.Mechatronic.Contracts.dll")));
            catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(directoryName, "Melnotro.Designer.Mechatronic.Core.dll")));
            catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(directoryName, "Melnotro.Designer.Mechatronic.Platform.dll")));
            catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(directoryName, "Melnotro.Designer.Mechatronic.HostingSW.dll")));
            catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(directoryName, "Melnotro.Designer.Mechatronic.Solidworks.AD.dll")));
            // The WPF views assembly is optional and is added only when the file exists; the five
            // assemblies above are added unconditionally.
            var viewsLib = Path.Combine(directoryName, "Melnotro.Designer.Mechatronic.Platform.WpfViews.dll");
            if (File.Exists(viewsLib))
            {
                catalog.Catalogs.Add(new AssemblyCatalog(viewsLib));
            }

            // The second argument makes the container thread-safe.
            var container = new CompositionContainer(catalog, true);
            // The container registers itself twice, once as ExportProvider and once as
            // CompositionContainer, so parts can import either type to reach it.
            container.ComposeExportedValue<ExportProvider>(container);
            container.ComposeExportedValue(container);

            try
            {
                return container.GetExportedValue<IComponentCompositionService>();
            }
            catch (Exception e)
            {
                // Any failure here, of any type, is rethrown so its cause reaches the host.
                if (e is ReflectionTypeLoadException)
                {
                    var typeLoadException = e as ReflectionTypeLoadException;
                    var loaderExceptions = typeLoadException.LoaderExceptions;
                }
                throw;
            }
         }

        private static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI; UriBuilder and unescaping turn it into a local path (a
                // %20 becomes a space), and the directory part of that path is returned.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }


        private void CommonGetStateProc(DXP.IServerDocumentView argContext, ref string argParameters, ref bool Enabled,
                                           ref bool Checked, ref bool Visible, ref string Caption, ref string ImageFile)
        {
            // Default state for commands without their own state proc: always enabled and visible,
            // with Checked, Caption and ImageFile left as the host passed them.
            Enabled = true;
            Visible = true;
        }

        private void RegisterCommand(string commandName, CommandProc commandProc, GetStateProc getStateProc = null)
        {
            // Both handlers are wrapped: an exception is shown with its full text in an error box
            // and then rethrown, so the host still sees the failure.
            CommandLauncher.RegisterCommand(commandName, (IServerDocumentView view, ref string parameters) =>
            {
                try
                {
                    commandProc(view, ref parameters);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString(), "EDMD Collaboration Module Invoke command Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    throw;
                }
            }, (IServerDocumentView argContext, ref string argParameters, ref bool Enabled, ref bool Checked, ref bool Visible, ref string Caption, ref string ImageFile) =>
            {
                try
                {
                    // A null getStateProc, the default, selects CommonGetStateProc.
                    if (getStateProc == null)
                        CommonGetStateProc(argContext, ref argParameters, ref Enabled, ref Checked, ref Visible, ref Caption, ref ImageFile);
                    else getStateProc(argContext, ref argParameters, ref Enabled, ref Checked, ref Visible, ref Caption, ref ImageFile);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString(), "EDMD Collaboration Module Get state command Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    throw;
                }
            });
        }

        protected override void ApplicationIdleImpl()
        {
            // Idle polling runs only when online licensing is enabled and the last portal
            // notification was not code 1; the out value of OnIdle is discarded.
            if (!noPortal && licenseService.OnlineIsEnabled())
                licenseService.OnIdle(out _);
        }

        protected override void InitializeCommands()
        {
            // The first two commands use the common state and so are always enabled and visible;
            // the others take their state from the licence service.
            RegisterCommand("ShowMechatronicCollaborationWindow", ShowMechatronicCollaborationWindow);
            RegisterCommand("ShowLicenseInfo", ShowLicenseInfo);
            RegisterCommand("ActivateLicense", ActivateLicense, ActivateLicenseGetStateProc);
            RegisterCommand("DeactivateLicense", DeactivateLicense, DeactivateLicenseGetStateProc);
            RegisterCommand("RunSNLWizard", RunSNLWizard, RunSNLWizardLicenseGetStateProc);
            RegisterCommand("TakeLicenseOffline", TakeLicenseOffline, TakeLicenseOfflineGetStateProc);
            RegisterCommand("Logout", Logout, LogoutGetStateProc);
        }

        protected override void RegisterOptionsPages()
        {
            RegisterOptionsPageCreator(@"General", CreateOptionsPage);
        }

        /// <summary>
        /// Each call builds a new form, so no page state is shared between dialog openings.
        /// </summary>
        private IOptionsPage CreateOptionsPage()
        {
            var form = new AdOptionsForm();
            // Imports are satisfied before the page is returned, so the form's settings service is
            // set before the host asks it to load its state.
            _componentCompositionService.SatisfyImportsOnce(form);
            return new OptionsPage(form);                           
        }

        private void SetDesignChangesPolicies()
        {
            // Detection is on only for free 3D model changes and component locked-state changes.
            // Board add, change and delete are allowed, while component delete, component change
            // and component type modify are refused, each with a description.
            var policy = _componentCompositionService.Resolve<IDesignChangesPolicy>();
            policy.DetectComponentTypeFootprintChange = false;
            policy.DetectComponentTypeFree3DModelChange = true;
            policy.DetectComponentTypePropertiesChanges = false;
            policy.DetectCopperChanges = false;
            policy.DetectBoardColorChange = false;
            policy.DetectBoardThicknessChange = false;
            policy.DetectComponentLockedStateChange = true;
            policy.IsChangeEnableSet(DataChangeType.Delete, DataChangeObjectType.Board, true);
            policy.IsChangeEnableSet(DataChangeType.Change, DataChangeObjectType.Board, true);
            policy.IsChangeEnableSet(DataChangeType.Add, DataChangeObjectType.Board, true);
            policy.IsChangeEnableSet(DataChangeType.Delete, DataChangeObjectType.Component, false);
            policy.ChangeEnableDescriptionSet(DataChangeType.Delete, DataChangeObjectType.Component,
                "Cannot apply component add change originated from MCAD side.");
            policy.IsChangeEnableSet(DataChangeType.Change, DataChangeObjectType.Component, false);
            policy.ChangeEnableDescriptionSet(DataChangeType.Change, DataChangeObjectType.Component,
                "Cannot apply component removal change originated from MCAD side.");
            policy.IsChangeEnableSet(DataChangeType.Modify, DataChangeObjectType.ComponentType, false);
            policy.ChangeEnableDescriptionSet(DataChangeType.Modify, DataChangeObjectType.ComponentType,
                "Cannot apply component type shape change originated from MCAD side.");
        }

        /// <summary>
        /// The export settings are kept in the host's options store under the server name: read
        /// when the module starts, written when the host quits.
        /// </summary>
        private void LoadSettings()
        {
            var settings = _componentCompositionService.Resolve<IPlatformSettingsService>();
            var reader = DXP.Utils.ServerOptionsReader(ServerName);
            // Each flag is stored as an integer and defaults to 0 when missing; any non-zero value
            // reads as true.
            settings.ExportComponentParameters = reader.ReadInteger(SettingsSection, "ExportComponentParameters", 0) != 0;
            settings.ExportCopper = reader.ReadInteger(SettingsSection, "ExportCopper", 0) != 0;
            settings.ExportTopAndBottomCopperOnly = reader.ReadInteger(SettingsSection, "ExportTopAndBottomCopperOnly", 0) != 0;
        }

        private void SaveSettings()
        {
            var settings = _componentCompositionService.Resolve<IPlatformSettingsService>();
            var writer = DXP.Utils.ServerOptionsWriter(ServerName);
            // True is written as 1 and false as 0, which LoadSettings' non-zero test reads back
            // unchanged.
            writer.WriteInteger(SettingsSection, "ExportComponentParameters", settings.ExportComponentParameters ? 1 : 0);
            writer.WriteInteger(SettingsSection, "ExportCopper", settings.ExportCopper ? 1 : 0);
            writer.WriteInteger(SettingsSection, "ExportTopAndBottomCopperOnly", settings.ExportTopAndBottomCopperOnly ? 1 : 0);
        }

        private void ShowMechatronicCollaborationWindow(IServerDocumentView view, ref string parameters)
        {
            _adUiService.ShowCollaborationUi();
        }

        private void ActivateLicense(IServerDocumentView view, ref string parameters)
        {
            licenseService.RunActivationWizard();
            // Only in the SOLIDWORKS flavour is the host's security manager told to refresh its
            // licence information after the wizard closes.
            if (_flavor.Flavor == PlatformFlavor.SOLIDWORKS)
                IClientHelper.GetSecurityManager(GlobalVars.Client).RefreshLicenseInformation();
        }

        private void ActivateLicenseGetStateProc(IServerDocumentView argContext, ref string argParameters, ref bool enabled,
                                      ref bool isChecked, ref bool visible, ref string caption, ref string imageFile)
        {
            // Visibility follows enabled, so a command the licence service says not to show is
            // hidden rather than greyed out; the other licence state procs do the same.
            enabled = licenseService.IsShowActivate();
            visible = enabled;
        }

        private void DeactivateLicense(IServerDocumentView view, ref string parameters)
        {
            licenseService.RunDeactivationWizard();
            if (_flavor.Flavor == PlatformFlavor.SOLIDWORKS)
                IClientHelper.GetSecurityManager(GlobalVars.Client).RefreshLicenseInformation();
        }

        private void DeactivateLicenseGetStateProc(IServerDocumentView argContext, ref string argParameters, ref bool enabled,
                                      ref bool isChecked, ref bool visible, ref string caption, ref string imageFile)
        {
            enabled = licenseService.IsShowDeactivate();
            visible = enabled;
        }

        private void RunSNLWizard(IServerDocumentView view, ref string parameters)
        {
            licenseService.RunSNLWizard();
        }

        private void RunSNLWizardLicenseGetStateProc(IServerDocumentView argContext, ref string argParameters, ref bool enabled,
                                      ref bool isChecked, ref bool visible, ref string caption, ref string imageFile)
        {
            enabled = licenseService.IsShowSNLManager();
            visible = enabled;
        }

        private void TakeLicenseOffline(IServerDocumentView view, ref string parameters)
        {
            // One command toggles both ways: when offline it tries to go online, otherwise it
            // tries to go offline, and a failed attempt shows an error box.
            if (licenseService.OnlineIsOffline())
            {
                if (!licenseService.OfflineToOnline())
                    MessageBox.Show("Failed to put License Online", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (!licenseService.OnlineToOffline())
                    MessageBox.Show("Failed to take License Offline", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void TakeLicenseOfflineGetStateProc(IServerDocumentView argContext, ref string argParameters, ref bool enabled,
                                      ref bool isChecked, ref bool visible, ref string caption, ref string imageFile)
        {
            enabled = licenseService.IsShowTakeLicenseOffline();
            visible = enabled;
            // The check mark shows offline status and is set only while the command is enabled;
            // otherwise isChecked keeps the value the host passed in.
            if (enabled)
                isChecked = licenseService.OnlineIsOffline();
        }

        private void Logout(IServerDocumentView view, ref string parameters)
        {
            // A successful logoff asks the host client to quit; a failed one leaves it running and
            // shows an error.
            if (licenseService.OnlineLogoff())
                Quit();
            else
                MessageBox.Show("Logoff failed", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void LogoutGetStateProc(IServerDocumentView argContext, ref string argParameters, ref bool enabled,
                                     ref bool isChecked, ref bool visible, ref string caption, ref string imageFile)
        {
            enabled = licenseService.IsShowLogoff();
            visible = enabled;
        }

        private void Quit()
        {
            // The quit message is sent only if the client implements IProcessLauncher; otherwise
            // nothing happens.
            string parameters = string.Empty;
            (GlobalVars.Client as IProcessLauncher)?.SendMessage("Client:QuitFromEDAClient", ref parameters, null);
        }

        private void ShowLicenseInfo(IServerDocumentView view, ref string parameters)
        {
            licenseService.ShowLicenseInfo();
        }

        protected override IServerDocument NewDocumentInstance(string kind, string fileName)
        {
            // Returns null for every kind and file name, so this server supplies no document
            // instances.
            return null;
        }

        private void DebugOutputNotification(INotification notification)
        {
            if (notification.GetNotificationType() == @"melnotro.dxp.document")
                return;
            if (notification.GetNotificationType() == @"melnotro.dxp.documentform")
                return;
            if (notification.GetNotificationType() == @"melnotro.dxp.view")
                return;
        }

        private string SafeDocumentName(IServerDocument doc)
        {
            try
            {
                // Any exception from GetFileName yields an empty string, so notification handling
                // goes on without a name.
                return doc.GetFileName();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Document notifications update the project's current document; view code 7 checks the
        /// licence in when online mode is off, then terminates the licence service; portal
        /// notifications record whether code 1 was sent. When the host quits, the export settings are
        /// saved.
        /// </summary>
        protected override void ReceiveNotificationImpl(INotification notification)
        {
            if (notification == null)
                return;
            // Settings are saved on every notification that arrives while the client is quitting,
            // so they may be written more than once.
            if (GlobalVars.Client.IsQuitting())
                SaveSettings();
            base.ReceiveNotificationImpl(notification);
            // Declared outside the try so the finally block can release them on every path,
            // including the early returns.
            IDataForDocumentNotification data = null;
            IServerDocument serverDocument = null;
            try
            {
                int notificationCode = notification.GetNotificationCode();
                string notificationType = notification.GetNotificationType();
                if (notificationType == @"melnotro.dxp.document")
                {
                    data = notification.GetNotificationData() as IDataForDocumentNotification;
                    if (data == null) return;
                    serverDocument = data.GetServerDocument();
                    if (serverDocument == null) return;
                    switch (notificationCode)
                    {
                        case 9:
                        {
                            // Code 9 does not set the notified document itself. It sets the
                            // focused document, but only when that document is in the project that
                            // holds the notified file and its kind is PWPCB, compared without
                            // case.
                            var workspace = GlobalVars.Client.GetDXPWorkspace();
                            var project = workspace?.DM_GetProjectFromPath(SafeDocumentName(serverDocument));
                            var currentDocument = workspace?.DM_FocusedDocument();
                            if (project != null && currentDocument?.DM_Project() == project &&
                                currentDocument.DM_DocumentKind()
                                    .Equals("PWPCB", StringComparison.OrdinalIgnoreCase))
                            {
                                projectService.SetCurrentDocument(currentDocument.DM_FullPath());
                            }

                            break;
                        }
                        case 19:
                        case 1:
                        case 3:
                        case 4:
                        {
                            // These codes set the notified document's file name directly; the name
                            // is empty when it cannot be read.
                            projectService.SetCurrentDocument(SafeDocumentName(serverDocument));
                            break;
                        }
                    }
                }
                else if (notificationType == @"melnotro.dxp.view")
                {
                    if (notificationCode == 7)
                    {
                        if (!licenseService.OnlineIsEnabled())
                            licenseService.CheckIn();
                        // Terminate runs whether or not a check-in happened first.
                        licenseService.Terminate();
                    }
                }
                else if (notificationType == @"melnotro.dxp.portal")
                {
                    // Any other portal code clears the flag, so idle polling resumes.
                    noPortal = notificationCode == 1;
                }
            }
            finally
            {
                // Each COM wrapper is released here, including the notification received from the
                // caller, so none of them is used after this method returns.
                if (serverDocument != null && System.Runtime.InteropServices.Marshal.IsComObject(serverDocument))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(serverDocument);
                if (data != null && System.Runtime.InteropServices.Marshal.IsComObject(data))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(data);
                if (System.Runtime.InteropServices.Marshal.IsComObject(notification))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(notification);
            }
        }
    }

}
