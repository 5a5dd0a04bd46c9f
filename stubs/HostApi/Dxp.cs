// Stand-in for the host application's DXP API: only the members the plug-ins call, written from
// their callers. The host's current document is a board file; commands dispatch to the module that
// registered them; progress and messages are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DXP
{
    public delegate void CommandProc(IServerDocumentView argView, ref string argParameters);

    public delegate void GetStateProc(IServerDocumentView argContext, ref string argParameters, ref bool argEnabled,
        ref bool argChecked, ref bool argVisible, ref string argCaption, ref string argImageFile);

    public partial interface IServerDocument
    {
        string GetKind();
        string GetFileName();
    }

    public partial interface IServerDocumentView
    {
        string GetKind();
        IServerDocument GetOwnerDocument();
    }

    public partial interface INotification
    {
    }

    public partial interface IClient
    {
        bool InTestMode();
        IServerDocumentView GetCurrentView();
    }

    public partial class ServerDocument : IServerDocument
    {
        private readonly string kind;
        private readonly string fileName;

        public ServerDocument(string kind, string fileName)
        {
            this.kind = kind;
            this.fileName = fileName;
        }

        public string GetKind() { return kind; }
        public string GetFileName() { return fileName; }
    }

    public partial class ServerDocumentView : IServerDocumentView
    {
        private readonly IServerDocument document;

        public ServerDocumentView(IServerDocument document)
        {
            this.document = document;
        }

        public string GetKind() { return document.GetKind(); }
        public IServerDocument GetOwnerDocument() { return document; }
    }

    /// <summary>
    /// The host itself: the loaded modules, the documents it has open and the current one.
    /// </summary>
    public partial class Client : IClient
    {
        public List<ServerModule> Modules { get; } = new List<ServerModule>();
        public List<IServerDocument> Documents { get; } = new List<IServerDocument>();
        public IServerDocumentView CurrentView { get; set; }
        public bool TestMode { get; set; }

        public bool InTestMode() { return TestMode; }
        public IServerDocumentView GetCurrentView() { return CurrentView; }

        /// <summary>Opens a board file (kind "PCB") and makes it the current document.</summary>
        public IServerDocument OpenBoard(string path)
        {
            return OpenDocument("PCB", path);
        }

        public ServerModule FindModuleForCommand(string command)
        {
            return Modules.FirstOrDefault(m => m.CommandLauncher.HasCommand(command));
        }

        /// <summary>Runs a command on the module that registered it; false when none did.</summary>
        public bool RunCommand(string command, string parameters)
        {
            return RunCommand(command, parameters, CurrentView);
        }

        /// <summary>Runs a command in the given view on the module that registered it; false when none did.</summary>
        public bool RunCommand(string command, string parameters, IServerDocumentView view)
        {
            var module = FindModuleForCommand(command);
            return module != null && module.CommandLauncher.LaunchCommand(command, view, parameters);
        }

        public void SendNotification(INotification notification)
        {
            foreach (var module in Modules.ToList())
            {
                module.ReceiveNotification(notification);
            }
        }
    }

    public partial class CommandLauncher
    {
        private readonly Dictionary<string, Tuple<CommandProc, GetStateProc>> commands =
            new Dictionary<string, Tuple<CommandProc, GetStateProc>>(StringComparer.OrdinalIgnoreCase);

        public void RegisterCommand(string argCommandId, CommandProc argCommandProc, GetStateProc argGetStateProc)
        {
            commands[argCommandId] = Tuple.Create(argCommandProc, argGetStateProc);
        }

        public bool HasCommand(string argCommandId)
        {
            return commands.ContainsKey(argCommandId);
        }

        public bool LaunchCommand(string argCommandId, IServerDocumentView argView, string argParameters)
        {
            if (!commands.TryGetValue(argCommandId, out var command))
            {
                return false;
            }

            command.Item1(argView, ref argParameters);
            return true;
        }

        /// <summary>Asks a command's state; a command without a state procedure is enabled.</summary>
        public bool GetCommandState(string argCommandId, IServerDocumentView argView, string argParameters, out bool enabled)
        {
            return GetCommandState(argCommandId, argView, argParameters, out enabled, out _, out _);
        }

        /// <summary>Asks a command's full state as the host does before showing it in a menu.</summary>
        public bool GetCommandState(string argCommandId, IServerDocumentView argView, string argParameters,
            out bool enabled, out bool isChecked, out bool visible)
        {
            enabled = isChecked = visible = false;
            if (!commands.TryGetValue(argCommandId, out var command))
            {
                return false;
            }

            enabled = visible = true;
            string caption = argCommandId, imageFile = "";
            // The caption and image file that the state procedure sets are dropped here, and only
            // enabled, checked and visible reach the caller; the host uses the caption and image
            // it gets back for the command's menu item.
            command.Item2?.Invoke(argView, ref argParameters, ref enabled, ref isChecked, ref visible, ref caption, ref imageFile);
            return true;
        }
    }

    public abstract partial class ServerModule
    {
        private readonly IClient client;
        private readonly string moduleName;

        protected ServerModule(IClient argClient, string argModuleName)
        {
            client = argClient;
            moduleName = argModuleName;
            CommandLauncher = new CommandLauncher();
            InitializeCommands();
            (argClient as Client)?.Modules.Add(this);
        }

        public CommandLauncher CommandLauncher { get; }

        public IClient GetClient() { return client; }

        public string GetModuleName() { return moduleName; }

        protected virtual void InitializeCommands() { }

        protected virtual IServerDocument NewDocumentInstance(string argKind, string argFileName) { return null; }

        public void ReceiveNotification(INotification argNotification) { ReceiveNotificationImpl(argNotification); }

        protected virtual void ReceiveNotificationImpl(INotification argNotification) { }
    }

    public static partial class GlobalVars
    {
        public static IClient Client { get; set; }
    }

    public static partial class Utils
    {
        /// <summary>
        /// Reads NAME=VALUE from a "|"-separated parameter string, ignoring case in the name; true
        /// when the name is present.
        /// </summary>
        public static bool GetParamterValue(string argParameters, string argName, ref string argValue)
        {
            foreach (var part in (argParameters ?? "").Split('|'))
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (string.Equals(pair[0].Trim(), argName, StringComparison.OrdinalIgnoreCase))
                {
                    argValue = pair.Length > 1 ? pair[1] : "";
                    return true;
                }
            }

            return false;
        }

        private static int percentTotal;
        private static int percentDone;

        public static void PercentInit(string argText, int argTotal)
        {
            percentTotal = Math.Max(argTotal, 1);
            percentDone = 0;
            Console.WriteLine("[progress] " + argText);
        }

        public static void PercentUpdateByNumber(int argCount)
        {
            percentDone += argCount;
            Console.WriteLine("[progress] {0}%", Math.Min(100, percentDone * 100 / percentTotal));
        }

        public static void PercentFinish()
        {
            Console.WriteLine("[progress] done");
        }
    }

    /// <summary>The host's shared parameter list: NAME=VALUE pairs joined by "|".</summary>
    public static partial class CParameterList
    {
        private static readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public static void ClearAllParameters() { parameters.Clear(); }

        public static void SetStateAddParameter(string argName, string argValue)
        {
            parameters.Add(new KeyValuePair<string, string>(argName, argValue));
        }

        public static string GetState()
        {
            return string.Join("|", parameters.Select(p => p.Key + "=" + p.Value));
        }

        public static void SetState(string argParameters)
        {
            parameters.Clear();
            foreach (var part in (argParameters ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split(new[] { '=' }, 2);
                SetStateAddParameter(pair[0], pair.Length > 1 ? pair[1] : "");
            }
        }
    }
}
