// A stand-in for the Ansys EDB API (Ansys.Ansoft.Edb): the database keeps the materials, padstack
// definitions and cells created in it and, on Save, writes them to its path as plain text, one line
// per object.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ansys.Ansoft.Edb
{
    /// <summary>Base of every EDB object: a lookup that finds nothing returns a null object.</summary>
    public abstract class ObjBase
    {
        internal bool isNull;

        public bool IsNull() { return isNull; }

        internal static string Quote(string s) { return "\"" + s + "\""; }
    }

    public class Database : ObjBase
    {
        private readonly string path;
        internal readonly List<Definition.MaterialDef> Materials = new List<Definition.MaterialDef>();
        internal readonly List<Definition.PadstackDef> PadstackDefs = new List<Definition.PadstackDef>();
        internal readonly List<Cell.Cell> Cells = new List<Cell.Cell>();

        private Database(string path) { this.path = path; }

        public static Database Create(string path)
        {
            return new Database(path);
        }

        public void Save()
        {
            var lines = new List<string> { "database " + Quote(Path.GetFileName(path)) };
            lines.AddRange(Materials.Select(m => m.ToString()));
            lines.AddRange(PadstackDefs.Select(d => d.ToString()));
            foreach (var cell in Cells)
            {
                lines.AddRange(cell.GetLines());
            }

            File.WriteAllLines(path, lines);
        }

        public void Close() { }
    }
}
