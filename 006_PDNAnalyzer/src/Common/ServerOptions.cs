/*
 * Keeps per-project settings in memory, keyed by project path with case ignored, and persists them
 * in the host's server options store. Load clears memory, then reads a Count and indexed Project
 * and DefaultConfigFolder entries. Save writes the same indexed keys and then the count.
 * GetProjectOption is the only place entries are created, for Load and for callers alike.
 */
using System;
using System.Collections.Generic;

namespace PDNAnalyzer.Common
{
    /// <summary>
    /// The plug-in's options, one ProjectOptions per project, kept in the host's options store
    /// under this server's name.
    /// </summary>
    public class ServerOptions
    {
        private const string ServerName = "PDNAnalyzer";
        private const string ProjectsSection = "Projects";

        /// <summary>
        /// Case-insensitive keys, so "C:\A.PrjPcb" and "c:\a.prjpcb" share one entry.
        /// </summary>
        private readonly Dictionary<string, ProjectOptions> projectOptions =
            new Dictionary<string, ProjectOptions>(StringComparer.OrdinalIgnoreCase);

        public void Load()
        {
            // Clears first, so entries added before Load are dropped.
            projectOptions.Clear();
            var reader = DXP.Utils.ServerOptionsReader(ServerName);
            int count = reader.ReadInteger(ProjectsSection, "Count", 0);
            for (int i = 0; i < count; i++)
            {
                // An entry with an empty name gets null back and is skipped; a repeated path
                // reuses its entry, and the later folder wins.
                var option = GetProjectOption(reader.ReadString(ProjectsSection, "Project" + i, ""));
                if (option != null)
                {
                    option.DefaultConfigFolder = reader.ReadString(ProjectsSection, "DefaultConfigFolder" + i, "");
                }
            }
        }

        public void Save()
        {
            var writer = DXP.Utils.ServerOptionsWriter(ServerName);
            int i = 0;
            foreach (var option in projectOptions.Values)
            {
                // Indices follow dictionary order and run from 0 to Count-1 with no gaps; three
                // projects give Project0 to Project2 and a Count of 3.
                writer.WriteString(ProjectsSection, "Project" + i, option.ProjectPath);
                writer.WriteString(ProjectsSection, "DefaultConfigFolder" + i, option.DefaultConfigFolder);
                i++;
            }

            writer.WriteInteger(ProjectsSection, "Count", i);
        }

        /// <summary>
        /// The options of one project, created on first use; null for an empty path.
        /// </summary>
        public ProjectOptions GetProjectOption(string projectPath)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                return null;
            }

            ProjectOptions option;
            if (!projectOptions.TryGetValue(projectPath, out option))
            {
                option = new ProjectOptions(projectPath);
                projectOptions.Add(projectPath, option);
            }

            return option;
        }
    }

    public class ProjectOptions
    {
        public ProjectOptions(string projectPath)
        {
            ProjectPath = projectPath;
            // Starts as an empty string, not null.
            DefaultConfigFolder = "";
        }

        public string ProjectPath { get; private set; }

        /// <summary>
        /// The folder the set-up dialogs open in.
        /// </summary>
        public string DefaultConfigFolder { get; set; }
    }
}
