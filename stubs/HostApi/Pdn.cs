// Stand-in for the host's workspace calls the PDN Analyzer makes beyond the core: the message
// panel prints its messages, a project lists its open documents, documents outside any project
// belong to the free-documents project; schematic component types are declared as called; a board
// location is picked from the points queued for it.
using System;
using System.Linq;

namespace EDP
{
    public partial interface IMessagesManager
    {
        void AddMessage(string msgClass, string msgText, string msgSource, string msgDocument, string msgCallBackProcess,
            string msgCallBackParameters, int imageIndex, bool replaceLastMessage, string msgCallBackProcess2, string msgCallBackParameters2);
    }

    public partial interface IWorkspace
    {
        IMessagesManager DM_MessagesManager();
        void DM_ShowMessageView();
        IProject DM_FreeDocumentsProject();
    }

    public partial interface IProject
    {
        int DM_LogicalDocumentCount();
        IDocument DM_LogicalDocuments(int index);
    }

    public partial interface IParameter
    {
        string DM_Name();
        string DM_Value();
    }

    public partial interface IComponent
    {
        string DM_PhysicalDesignator();
        string DM_Comment();
        int DM_ParameterCount();
        IParameter DM_Parameters(int index);
    }

    public partial interface IComponentMappings
    {
        int DM_MatchedComponentCount();
        IComponent DM_MatchedSourceComponent(int index);
        IComponent DM_MatchedTargetComponent(int index);
    }

    /// <summary>The message panel: each message is printed as one line.</summary>
    public partial class MessagesManager : IMessagesManager
    {
        public void AddMessage(string msgClass, string msgText, string msgSource, string msgDocument, string msgCallBackProcess,
            string msgCallBackParameters, int imageIndex, bool replaceLastMessage, string msgCallBackProcess2, string msgCallBackParameters2)
        {
            Console.WriteLine("[message] {0} {1} {2}: {3}", msgClass, msgSource, msgDocument, msgText);
        }
    }

    public partial class Workspace
    {
        private readonly MessagesManager messages = new MessagesManager();
        private Project freeDocuments;

        public IMessagesManager DM_MessagesManager() { return messages; }

        public void DM_ShowMessageView() { Console.WriteLine("[message] (message panel shown)"); }

        public IProject DM_FreeDocumentsProject()
        {
            return freeDocuments ?? (freeDocuments = new Project(client, "Free Documents"));
        }
    }

    public partial class Project
    {
        public int DM_LogicalDocumentCount() { return ServerDocuments.Count; }

        public IDocument DM_LogicalDocuments(int index) { return new Document(ServerDocuments[index], this); }
    }
}

namespace PCB
{
    public partial interface IPCB_Board
    {
        bool ChooseLocation(ref int x, ref int y, string prompt);
    }

    public partial class PcbBoard
    {
        /// <summary>The points a user picks on the board, in order; when none is left the pick ends, as with Esc.</summary>
        public System.Collections.Generic.Queue<System.Drawing.Point> ChosenLocations { get; } = new System.Collections.Generic.Queue<System.Drawing.Point>();

        public bool ChooseLocation(ref int x, ref int y, string prompt)
        {
            Console.WriteLine("[choose location] " + prompt);
            if (ChosenLocations.Count == 0)
            {
                return false;
            }

            var point = ChosenLocations.Dequeue();
            x = point.X;
            y = point.Y;
            return true;
        }
    }
}
