// Stand-in for the host's panels and client services that the PDN Analyzer calls: a panel (server
// view) shows its form as a plain window; documents open, close and are found by path; quitting
// tells every module; exceptions and errors are printed (never a modal box); the client's special
// folders live under one data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DXP
{
    public partial interface IServerView
    {
        string GetViewName();
        void ReceiveNotification(INotification argNotification);
    }

    /// <summary>The form inside a panel; the host shows it as a window.</summary>
    public partial class ServerPanelForm : Form
    {
    }

    public partial class ServerPanelView : IServerView
    {
        private readonly string viewName;

        public ServerPanelView(ServerPanelForm argForm, string argViewName, string argCaption)
        {
            Frm = argForm;
            viewName = argViewName;
            Caption = argCaption;
        }

        public ServerPanelForm Frm { get; }

        public string Caption { get; }

        public string GetViewName() { return viewName; }

        public void ReceiveNotification(INotification argNotification) { ReceiveNotificationImpl(argNotification); }

        protected virtual void ReceiveNotificationImpl(INotification argNotification) { }

        /// <summary>Shows the panel: the host calls ShowImpl, which shows the form as a window.</summary>
        public void Show() { ShowImpl(); }

        protected virtual void ShowImpl()
        {
            Frm.Text = Caption;
            if (!Frm.Visible)
            {
                // Panels are stacked one under another, as docked panels would not overlap.
                Frm.StartPosition = FormStartPosition.Manual;
                Frm.Location = new System.Drawing.Point(0, Application.OpenForms.Cast<Form>().Where(f => f.Visible)
                    .Select(f => f.Bottom).DefaultIfEmpty(0).Max());
            }

            Frm.Show();
            Frm.BringToFront();
        }
    }

    public partial interface IClientAPI_Interface
    {
        string SpecialFolder_MelnotroExtensions();
        string SpecialFolder_MelnotroApplicationData();
    }

    public partial interface IClient
    {
        void AddServerView(IServerView argView);
        IServerView GetServerViewFromName(string argName);
        bool IsQuitting();
        void HandleException(string argMessage);
        IServerDocument OpenDocument(string argKind, string argFileName);
        void CloseDocument(IServerDocument argDocument);
        IServerDocument GetDocumentByPath(string argFileName);
        IClientAPI_Interface GetClientAPI();
    }

    public partial class Client : IClientAPI_Interface
    {
        public List<IServerView> ServerViews { get; } = new List<IServerView>();
        public bool Quitting { get; private set; }

        /// <summary>The host's data folder: its options, extensions and application data live here.</summary>
        public string DataFolder { get; set; } = Environment.GetEnvironmentVariable("MELNOTRO_HOST_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Melnotro Designer");

        public void AddServerView(IServerView argView) { ServerViews.Add(argView); }

        public IServerView GetServerViewFromName(string argName)
        {
            return ServerViews.FirstOrDefault(v => string.Equals(v.GetViewName(), argName, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsQuitting() { return Quitting; }

        public void HandleException(string argMessage)
        {
            Console.Error.WriteLine("[exception] " + argMessage);
        }

        public IServerDocument GetDocumentByPath(string argFileName)
        {
            var full = Path.GetFullPath(argFileName);
            return Documents.FirstOrDefault(d => string.Equals(d.GetFileName(), full, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Opens a document (or finds it when open) and makes it the current one.</summary>
        public IServerDocument OpenDocument(string argKind, string argFileName)
        {
            var document = GetDocumentByPath(argFileName);
            if (document == null)
            {
                document = new ServerDocument(argKind, Path.GetFullPath(argFileName));
                Documents.Add(document);
            }

            CurrentView = new ServerDocumentView(document);
            return document;
        }

        public void CloseDocument(IServerDocument argDocument)
        {
            Documents.Remove(argDocument);
            if (CurrentView?.GetOwnerDocument() == argDocument)
            {
                CurrentView = Documents.Count > 0 ? new ServerDocumentView(Documents.Last()) : null;
            }
        }

        public IClientAPI_Interface GetClientAPI() { return this; }

        public string SpecialFolder_MelnotroExtensions() { return Path.Combine(DataFolder, "Extensions"); }

        public string SpecialFolder_MelnotroApplicationData() { return DataFolder; }

        /// <summary>Quits: every module is told (and may save its options), then the panels are hidden.</summary>
        public void Quit()
        {
            Quitting = true;
            SendNotification(new Notification("melnotro.dxp.system", 0));
            foreach (var view in ServerViews.OfType<ServerPanelView>().Where(v => !v.Frm.IsDisposed))
            {
                view.Frm.Hide();
            }
        }
    }

    public abstract partial class ServerModule
    {
        public List<IServerView> ServerViews { get; } = new List<IServerView>();

        public void AddServerView(IServerView argView) { ServerViews.Add(argView); }

        protected virtual IServerView CreateServerViewImpl(string argName) { return null; }
    }

    public static partial class Utils
    {
        /// <summary>Shows an error plainly: printed, not a modal box.</summary>
        public static void ShowError(string argMessage, string argCaption = "")
        {
            Console.Error.WriteLine("[error] " + (string.IsNullOrEmpty(argCaption) ? "" : argCaption + ": ") + argMessage);
        }

        /// <summary>Runs a command on the module that registered it, as the host's message router does.</summary>
        public static void MessageRouterSendCommandToModule(string argCommand, string argParameters, IServerDocumentView argView)
        {
            (GlobalVars.Client as Client)?.RunCommand(argCommand, argParameters, argView);
        }

        /// <summary>The MD5 of a file as hexadecimal; "" when the file is missing.</summary>
        public static string GetFileMD5Hash(string argFileName)
        {
            if (!File.Exists(argFileName))
            {
                return "";
            }

            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = File.OpenRead(argFileName))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
