// Stand-in for the host's options store: each server's options are sections of NAME=VALUE lines in
// one INI file, "<server>.ini" in the Options folder under the client's data folder, so what a
// plug-in writes is read back on the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DXP
{
    public partial interface IOptionsReader
    {
        string ReadString(string argSection, string argName, string argDefault);
        int ReadInteger(string argSection, string argName, int argDefault);
    }

    public partial interface IOptionsWriter
    {
        void WriteString(string argSection, string argName, string argValue);
        void WriteInteger(string argSection, string argName, int argValue);
    }

    public partial class OptionsStore : IOptionsReader, IOptionsWriter
    {
        private readonly string fileName;
        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public OptionsStore(string fileName)
        {
            this.fileName = fileName;
            var section = "";
            foreach (var line in File.Exists(fileName) ? File.ReadAllLines(fileName) : new string[0])
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (line.Contains("="))
                {
                    var pair = line.Split(new[] { '=' }, 2);
                    Section(section)[pair[0]] = pair[1];
                }
            }
        }

        /// <summary>The store of one server's options in the current client's data folder.</summary>
        public static OptionsStore ForServer(string serverName)
        {
            var folder = (GlobalVars.Client as Client)?.DataFolder ?? new Client().DataFolder;
            return new OptionsStore(Path.Combine(folder, "Options", serverName + ".ini"));
        }

        private Dictionary<string, string> Section(string name)
        {
            if (!sections.TryGetValue(name, out var section))
            {
                sections[name] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }

            return section;
        }

        public string ReadString(string argSection, string argName, string argDefault)
        {
            return sections.TryGetValue(argSection, out var section) && section.TryGetValue(argName, out var value) ? value : argDefault;
        }

        public int ReadInteger(string argSection, string argName, int argDefault)
        {
            return int.TryParse(ReadString(argSection, argName, ""), out var value) ? value : argDefault;
        }

        /// <summary>Each write is kept on disk at once.</summary>
        public void WriteString(string argSection, string argName, string argValue)
        {
            Section(argSection)[argName] = (argValue ?? "").Replace("\r", " ").Replace("\n", " ");
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, sections.SelectMany(s => new[] { "[" + s.Key + "]" }.Concat(s.Value.Select(p => p.Key + "=" + p.Value))));
        }

        public void WriteInteger(string argSection, string argName, int argValue)
        {
            WriteString(argSection, argName, argValue.ToString());
        }
    }

    public static partial class Utils
    {
        public static IOptionsReader ServerOptionsReader(string argServerName) { return OptionsStore.ForServer(argServerName); }

        public static IOptionsWriter ServerOptionsWriter(string argServerName) { return OptionsStore.ForServer(argServerName); }
    }
}
