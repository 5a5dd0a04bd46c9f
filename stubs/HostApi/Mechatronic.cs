// Stand-in for the host's options pages, idle processing, security manager, process launcher, panel
// hand-off and command state, as the mechatronic connector (part 003) calls them. Written from its
// callers: the host creates a module's options page, loads it, collects it when the user confirms,
// and shows or prints what a module hands it.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DXP
{
    /// <summary>A page of the host's preferences dialog; the module fills the Impl members.</summary>
    public partial class OptionsForm : Form
    {
        protected virtual void SetStateControlsImpl() { }
        protected virtual void GetStateControlsImpl() { }
        protected virtual void SetDefaultStateImpl() { }
        protected virtual bool GetModifiedImpl() { return false; }
        protected virtual void ClearModified() { }
        protected virtual int GetNotificationCodeImpl() { return -1; }

        internal void SetStateControls() { SetStateControlsImpl(); }
        internal void GetStateControls() { GetStateControlsImpl(); }
        internal void SetDefaultState() { SetDefaultStateImpl(); }
        internal bool GetModified() { return GetModifiedImpl(); }
        internal void ClearModifiedState() { ClearModified(); }
        internal int GetNotificationCode() { return GetNotificationCodeImpl(); }
    }

    public partial interface IOptionsPage
    {
        Form GetForm();
        /// <summary>Loads the page from the module's settings.</summary>
        void SetStateControls();
        /// <summary>Stores the page into the module's settings.</summary>
        void GetStateControls();
        void SetDefaultState();
        bool GetModified();
        void ClearModified();
        int GetNotificationCode();
    }

    public partial class OptionsPage : IOptionsPage
    {
        private readonly OptionsForm form;

        public OptionsPage(OptionsForm form)
        {
            this.form = form;
        }

        public Form GetForm() { return form; }
        public void SetStateControls() { form.SetStateControls(); }
        public void GetStateControls() { form.GetStateControls(); }
        public void SetDefaultState() { form.SetDefaultState(); }
        public bool GetModified() { return form.GetModified(); }
        public void ClearModified() { form.ClearModifiedState(); }
        public int GetNotificationCode() { return form.GetNotificationCode(); }
    }

    public abstract partial class ServerModule
    {
        private Dictionary<string, Func<IOptionsPage>> optionsPageCreators;

        protected virtual void RegisterOptionsPages() { }

        protected void RegisterOptionsPageCreator(string argPageName, Func<IOptionsPage> argCreator)
        {
            optionsPageCreators[argPageName] = argCreator;
        }

        /// <summary>The host asks a module for its pages when the preferences dialog first opens.</summary>
        public IEnumerable<string> GetOptionsPageNames()
        {
            if (optionsPageCreators == null)
            {
                optionsPageCreators = new Dictionary<string, Func<IOptionsPage>>(StringComparer.OrdinalIgnoreCase);
                RegisterOptionsPages();
            }

            return optionsPageCreators.Keys;
        }

        /// <summary>Creates the named page; null when the module registered no such page.</summary>
        public IOptionsPage CreateOptionsPage(string argPageName)
        {
            GetOptionsPageNames();
            return optionsPageCreators.TryGetValue(argPageName, out var creator) ? creator() : null;
        }

        /// <summary>Called by the host when its message queue is empty.</summary>
        public void ApplicationIdle() { ApplicationIdleImpl(); }

        protected virtual void ApplicationIdleImpl() { }
    }

    public partial interface ISecurityManager
    {
        void RefreshLicenseInformation();
    }

    /// <summary>The host's licence view: it re-reads which licences are in use when asked.</summary>
    public partial class SecurityManager : ISecurityManager
    {
        public int Refreshes { get; private set; }

        public void RefreshLicenseInformation()
        {
            Refreshes++;
            Console.WriteLine("[host] licence information refreshed");
        }
    }

    public static partial class IClientHelper
    {
        public static ISecurityManager GetSecurityManager(IClient argClient)
        {
            return (argClient as Client)?.SecurityManager;
        }
    }

    public partial interface IProcessLauncher
    {
        void SendMessage(string argMessage, ref string argParameters, object argContext);
    }

    /// <summary>A notification of any type with a code and optional data, as the host sends it.</summary>
    public partial class Notification : INotification
    {
        private readonly string type;
        private readonly int code;
        private readonly object data;

        public Notification(string type, int code, object data = null)
        {
            this.type = type;
            this.code = code;
            this.data = data;
        }

        public int GetNotificationCode() { return code; }
        public string GetNotificationType() { return type; }
        public object GetNotificationData() { return data; }
    }

    public partial interface IClient
    {
        /// <summary>Shows a module's WPF panel; the host picks the panel by the control's class name.</summary>
        void ShowWpfPanel(object argControl);
    }

    public partial class Client : IProcessLauncher
    {
        public SecurityManager SecurityManager { get; } = new SecurityManager();

        public void SendMessage(string argMessage, ref string argParameters, object argContext)
        {
            Console.WriteLine("[host] message " + argMessage);
        }

        public void ShowWpfPanel(object argControl)
        {
            Console.WriteLine("[host] panel " + argControl.GetType().Name + " shown");
        }
    }
}
