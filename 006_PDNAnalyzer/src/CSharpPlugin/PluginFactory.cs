/*
 * Builds the plugin's server module for the host through COM, and defines that module.
 * PluginFactory.InvokePluginFactory returns a PDNAnalyzerServerModule named "PDNAnalyzer". Its
 * constructor hooks unhandled exceptions, creates and registers the panel view, loads options,
 * reads the user's network-activity consent and starts the analytics monitor. The module registers
 * the RunPIDC command, whose calls go to Commands, and passes host notifications to the panel
 * until the client quits; then it saves options and stops the monitor. Static Track* helpers let
 * the rest of the program report usage, and they do nothing unless consent was found.
 */
using System;
using DXP;
using System.Runtime.InteropServices;
using PDNAnalyzer.Source_Code;
using PDNAnalyzer.Data;
using System.Windows.Forms;
using EQATEC.Analytics.Monitor;
using PDNAnalyzer.Common;

namespace CSharpPlugin
{
    public interface IPluginFactory
    {
        Object InvokePluginFactory(
            IClient AClient);
    }

    /// <summary>
    /// ClassInterfaceType.None gives COM clients no generated class interface, so the factory is
    /// reached only through IPluginFactory.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class PluginFactory : IPluginFactory
    {
        public Object InvokePluginFactory(
            IClient AClient)
        {
            return new PDNAnalyzerServerModule(AClient, "PDNAnalyzer");
        }
    }

    /// <summary>
    /// AutoDispatch exposes a late-bound dispatch interface for this class to COM clients.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class PDNAnalyzerServerModule : ServerModule
    {
        /// <summary>
        /// Shared by all module instances; loaded in the constructor and saved when the client
        /// quits.
        /// </summary>
        static ServerOptions pdnServerOptions = new ServerOptions();

        /// <summary>
        /// Created lazily by the AnalyticsMonitor property; stays null until consent is on and
        /// creation succeeds.
        /// </summary>
        static IAnalyticsMonitor analyticsMonitor = null;

        /// <summary>
        /// Set on each construction from the client's preferences; while it is false, every Track*
        /// helper, StartMonitor and StopMonitor returns at once.
        /// </summary>
        static bool allowSendData = false;
        internal static ServerOptions PDNServerOptions
        {
            get
            {
                return PDNAnalyzerServerModule.pdnServerOptions;
            }
        }

        /// <summary>
        /// Splits the AllowedNetworkActivity preference on semicolons and returns true only if one
        /// entry equals "ProductImprovement" exactly, case and spacing included.
        /// "Updates;ProductImprovement" gives true, but "Updates; ProductImprovement" gives false.
        /// A missing options reader, an empty value or any exception gives false.
        /// </summary>
        static bool AllowSendDataToMelnotro()
        {
            try
            {
                var clientOptions = DXP.Utils.ServerOptionsReader("Client");
                if(clientOptions != null)
                {
                    string[] allowedConnections = clientOptions.ReadString("Client Preferences",
                        "AllowedNetworkActivity", "").Split(';');
                    if (allowedConnections != null)
                    {
                        foreach (var allowed in allowedConnections)
                        {
                            if ("ProductImprovement" == allowed)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Creates the monitor on first access once consent is on. If creation throws, the field is
        /// set to null and the next access tries again, so callers must check the result for null.
        /// </summary>
        static IAnalyticsMonitor AnalyticsMonitor
        {
            get
            {
                try
                {
                    if (analyticsMonitor == null && allowSendData)
                    {
                        var eqatecMonitorApiKey = "YOUR_EQATEC_PRODUCT_KEY";
                        analyticsMonitor = EQATEC.Analytics.Monitor.AnalyticsMonitorFactory.CreateMonitor(eqatecMonitorApiKey);
                    }
                }
                catch (Exception)
                {
                    analyticsMonitor = null;
                }
                return analyticsMonitor;
            }
        }

        static void StartMonitor()
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.Start();
            }
        }

        /// <summary>
        /// Stops the monitor only when its Status reports it as started, so a call without an
        /// earlier successful start does nothing.
        /// </summary>
        static void StopMonitor()
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                if (AnalyticsMonitor.Status != null)
                {
                    if (AnalyticsMonitor.Status.IsStarted)
                    {
                        AnalyticsMonitor.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Each Track* helper follows the same pattern: return without consent, otherwise forward
        /// to the monitor if one could be created, so callers need no checks of their own.
        /// </summary>
        internal static void TrackFeature(String feature)
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.TrackFeature(feature);
            }
        }

        internal static void TrackFeatureValue(String feature, Int64 trackValue)
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.TrackFeatureValue(feature, trackValue);
            }
        }

        internal static void TrackException(Exception e, String contextMessage)
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.TrackException(e, contextMessage);
            }
        }

        internal static void TrackFeatureStart(String feature)
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.TrackFeatureStart(feature);
            }
        }

        internal static void TrackFeatureStop(String feature)
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.TrackFeatureStop(feature);
            }
        }
        internal static void TrackFeatureCancel(String feature)
        {
            if (!allowSendData)
            {
                return;
            }
            if (AnalyticsMonitor != null)
            {
                AnalyticsMonitor.TrackFeatureCancel(feature);
            }
        }

        /// <summary>
        /// An exception in any step skips the steps after it and is shown in a message box rather
        /// than failing construction. For example, if options fail to load, consent keeps its
        /// previous value (false on first construction) and no monitor starts.
        /// </summary>
        public PDNAnalyzerServerModule(
            IClient argClient,
            String argModuleName)
            : base(argClient, argModuleName)
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                CreateServerViews();
                PDNServerOptions.Load();

                allowSendData = AllowSendDataToMelnotro();
                StartMonitor();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Forwards the exception's ToString text, stack trace included, to the client's exception
        /// handler.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            GlobalVars.Client.HandleException(e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Binds the RunPIDC command name to the execute and state callbacks below.
        /// </summary>
        protected override void InitializeCommands()
        {
            CommandLauncher.RegisterCommand("RunPIDC", new CommandProc(Command_RunPIDC), new GetStateProc(GetState_RunPIDC));
        }

        /// <summary>
        /// Returns null for every kind and file name; this module creates no server documents.
        /// </summary>
        protected override IServerDocument NewDocumentInstance(String kind, String fileName)
        {
            return null;
        }

        /// <summary>
        /// A fresh Commands object handles each call, so state that must outlive one call, such as
        /// MainPanelView, lives in static members of Commands.
        /// </summary>
        void GetState_RunPIDC(
            IServerDocumentView argContext,
            ref String argParameters,
            ref Boolean argEnabled,
            ref Boolean argChecked,
            ref Boolean argVisible,
            ref String argCaption,
            ref String argImageFile)
        {
            new Commands().GetState_RunPIDC(argContext, ref argParameters, ref argEnabled, ref argChecked, ref argVisible, ref argCaption, ref argImageFile);
        }

        void Command_RunPIDC(
            IServerDocumentView argView,
            ref String argParameters)
        {
            new Commands().Command_RunPIDC(argView, ref argParameters);
        }


        /// <summary>
        /// When the client is quitting, options are saved, the monitor is stopped and the
        /// notification is not forwarded. Otherwise the notification goes to the panel view found
        /// by name, if one is registered. Errors are shown to the user rather than thrown back to
        /// the host.
        /// </summary>
        protected override void ReceiveNotificationImpl(
            INotification argNotification)
        {
            try
            {
                if (GlobalVars.Client.IsQuitting())
                {
                    PDNServerOptions.Save();
                    StopMonitor();
                    return;
                }

                var view = this.GetClient().GetServerViewFromName(ConstValue.PDNServerPanelName);
                if (view != null)
                    view.ReceiveNotification(argNotification);

            }
            catch (Exception ex)
            {
                DXP.Utils.ShowError(ex.Message);
            }
        }

        private IMainUI CreateMainUI()
        {
            return new PDNAnalyzer.WPF.MainUiShell();
        }

        /// <summary>
        /// Only the PDN panel name yields a view. Each call builds a new panel around a fresh
        /// MainUiShell and stores it in Commands.MainPanelView, replacing any earlier panel. Any
        /// other name gets null.
        /// </summary>
        protected override IServerView CreateServerViewImpl(String argName)
        {            
            if (argName == ConstValue.PDNServerPanelName)
            {
                Commands.MainPanelView = new CstPIDCServerPanelView(CreateMainUI(), argName, ConstValue.PDNServerPanelCaption);
                return Commands.MainPanelView;
            }
            return null;
        }

        /// <summary>
        /// Registers the panel both with this module and with the client.
        /// </summary>
        void CreateServerViews()
        {
            IServerView serverView = CreateServerViewImpl(ConstValue.PDNServerPanelName);
            if (serverView != null)
            {
                AddServerView(serverView);
                GlobalVars.Client.AddServerView(serverView);
            }
        }
    }
}
