// Stand-in for the host's workspace (EDP) and document notifications: every opened board belongs to
// a project named after the board's folder; the focused document is the current one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DXP
{
    public partial interface INotification
    {
        int GetNotificationCode();
        string GetNotificationType();
        object GetNotificationData();
    }

    public partial interface IDataForDocumentNotification
    {
        IServerDocument GetServerDocument();
    }

    public static partial class IDataForDocumentNotificationHelper
    {
        public static IServerDocument GetServerDocument(IDataForDocumentNotification data)
        {
            return data.GetServerDocument();
        }
    }

    /// <summary>A "melnotro.dxp.document" notification about one document, as the host sends it.</summary>
    public partial class DocumentNotification : INotification, IDataForDocumentNotification
    {
        private readonly int code;
        private readonly IServerDocument document;

        public DocumentNotification(int code, IServerDocument document)
        {
            this.code = code;
            this.document = document;
        }

        public int GetNotificationCode() { return code; }
        public string GetNotificationType() { return "melnotro.dxp.document"; }
        public object GetNotificationData() { return this; }
        public IServerDocument GetServerDocument() { return document; }
    }

    public partial interface IClient
    {
        EDP.IWorkspace GetDXPWorkspace();
    }

    public partial class Client
    {
        private EDP.Workspace workspace;

        public EDP.IWorkspace GetDXPWorkspace()
        {
            return workspace ?? (workspace = new EDP.Workspace(this));
        }
    }
}

namespace EDP
{
    public partial interface IWorkspace
    {
        IDocument DM_FocusedDocument();
        IProject DM_FocusedProject();
        IProject DM_GetProjectFromPath(string path);
    }

    public partial interface IProject
    {
        string DM_ProjectFullPath();
    }

    public partial interface IDocument
    {
        string DM_FullPath();
        string DM_DocumentKind();
        IProject DM_Project();
    }

    public partial class Workspace : IWorkspace
    {
        private readonly DXP.Client client;
        private readonly Dictionary<string, Project> projects = new Dictionary<string, Project>(StringComparer.OrdinalIgnoreCase);

        public Workspace(DXP.Client client)
        {
            this.client = client;
        }

        public IProject DM_GetProjectFromPath(string path)
        {
            var document = client.Documents.FirstOrDefault(d => string.Equals(d.GetFileName(), path, StringComparison.OrdinalIgnoreCase));
            return document == null ? null : ProjectOf(document);
        }

        public IDocument DM_FocusedDocument()
        {
            var document = client.GetCurrentView()?.GetOwnerDocument();
            return document == null ? null : new Document(document, ProjectOf(document));
        }

        public IProject DM_FocusedProject()
        {
            return DM_FocusedDocument()?.DM_Project();
        }

        /// <summary>A board's project is the one named after its folder.</summary>
        public Project ProjectOf(DXP.IServerDocument document)
        {
            var folder = Path.GetDirectoryName(document.GetFileName());
            var path = Path.Combine(folder, Path.GetFileName(folder) + ".PrjPcb");
            if (!projects.TryGetValue(path, out var project))
            {
                projects[path] = project = new Project(client, path);
            }

            return project;
        }
    }

    public partial class Project : IProject
    {
        private readonly DXP.Client client;
        private readonly string path;

        public Project(DXP.Client client, string path)
        {
            this.client = client;
            this.path = path;
        }

        public string DM_ProjectFullPath() { return path; }

        /// <summary>The open documents in this project's folder.</summary>
        public List<DXP.IServerDocument> ServerDocuments
        {
            get
            {
                var folder = Path.GetDirectoryName(path);
                return client.Documents.Where(d => string.Equals(Path.GetDirectoryName(d.GetFileName()), folder, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }
    }

    public partial class Document : IDocument
    {
        private readonly DXP.IServerDocument document;
        private readonly IProject project;

        public Document(DXP.IServerDocument document, IProject project)
        {
            this.document = document;
            this.project = project;
        }

        public string DM_FullPath() { return document.GetFileName(); }

        /// <summary>Boards are of kind "PWPCB" in the workspace, as the host names them.</summary>
        public string DM_DocumentKind() { return document.GetKind() == "PCB" ? "PWPCB" : document.GetKind(); }

        public IProject DM_Project() { return project; }
    }
}
