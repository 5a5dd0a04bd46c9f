using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PDNAnalyzer.Data
{
    /// <summary>
    /// A mesh as the board displays it: vertices in coords, zero-based triangles, one ARGB colour
    /// per vertex.
    /// </summary>
    public class JsonMesh
    {
        public string Name { get; set; }
        public string Layer { get; set; }
        public IList<IList<int>> Vertices { get; set; }
        public IList<IList<int>> Patches { get; set; }
        public IList<uint> Colors { get; set; }
    }

    public class JsonText
    {
        public uint Color { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int Size { get; set; }
        public string Text { get; set; }
        public string Font { get; set; }
        public double Rotation { get; set; }
    }

    /// <summary>
    /// The colour strip under the board with its value labels and unit.
    /// </summary>
    public class JsonColorLegend
    {
        public string Name { get; set; }
        public IList<IList<int>> Vertices { get; set; }
        public IList<IList<int>> Patches { get; set; }
        public IList<JsonText> Texts { get; set; }
        public IList<uint> Colors { get; set; }
    }

    /// <summary>
    /// The mesh result file the solver writes: {"Children": [...]}, one Child per piece of copper
    /// of a net on a layer: vertices in the board's mils, one-based triangles, Voltage (V) and
    /// CurrentDensity (A/m^2) holding one value per vertex.
    /// </summary>
    class JsonResult
    {
        [JsonProperty("Children")]
        public IList<Child> Children { get; set; }

        public static JsonResult LoadFromFile(string filePath)
        {
            return JsonConvert.DeserializeObject<JsonResult>(File.ReadAllText(filePath));
        }
    }
}
