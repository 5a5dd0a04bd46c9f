// A stand-in for the Ansys EDB API (Ansys.Ansoft.Edb.Definition): materials and padstack
// definitions, kept in their database and written by it on save.
using System.Collections.Generic;
using System.Linq;
using Ansys.Ansoft.Edb.Geometry;
using Ansys.Ansoft.Edb.Utility;

namespace Ansys.Ansoft.Edb.Definition
{
    public enum MaterialPropertyId { Permittivity, Conductivity }

    public enum PadType { RegularPad, AntiPad, ThermalPad }

    public enum PadGeometryType { NoGeometry, Circle, Rectangle, Oval, Polygon, Round45 }

    public enum PadstackHoleRange { UpperPadToLowerPad }

    public class MaterialDef : ObjBase
    {
        private readonly string name;
        private readonly Dictionary<MaterialPropertyId, Value> properties = new Dictionary<MaterialPropertyId, Value>();

        private MaterialDef(string name) { this.name = name; }

        public static MaterialDef Create(Database database, string name)
        {
            var material = new MaterialDef(name);
            database.Materials.Add(material);
            return material;
        }

        public static MaterialDef FindByName(Database database, string name)
        {
            return database.Materials.FirstOrDefault(m => m.name == name) ?? new MaterialDef(name) { isNull = true };
        }

        public void SetProperty(MaterialPropertyId id, Value value) { properties[id] = value; }

        public override string ToString()
        {
            return "material " + Quote(name) + string.Concat(properties.Select(p => " " + p.Key + "=" + p.Value));
        }
    }

    public class PadstackDef : ObjBase
    {
        private readonly string name;
        private PadstackDefData data = PadstackDefData.Create();

        private PadstackDef(string name) { this.name = name; }

        public static PadstackDef Create(Database database, string name)
        {
            var def = new PadstackDef(name);
            database.PadstackDefs.Add(def);
            return def;
        }

        public static PadstackDef FindByName(Database database, string name)
        {
            return database.PadstackDefs.FirstOrDefault(d => d.name == name) ?? new PadstackDef(name) { isNull = true };
        }

        public string GetName() { return name; }

        public PadstackDefData GetData() { return data; }

        public void SetData(PadstackDefData data) { this.data = data; }

        public override string ToString() { return "padstackdef " + Quote(name) + " " + data; }
    }

    /// <summary>
    /// Material, hole and the pads per layer; a layer joins the definition with its first pad, and
    /// its id is its position in that order.
    /// </summary>
    public class PadstackDefData
    {
        private class Pad
        {
            public PadGeometryType Geometry;
            public List<Value> Parameters;
            public PolygonData Polygon;
            public Value OffsetX, OffsetY, Rotation;

            public override string ToString()
            {
                return Geometry + (Polygon != null ? "[" + Polygon + "]" : "(" + string.Join(" ", Parameters) + ")") +
                       " offset " + OffsetX + " " + OffsetY + " rotation " + Rotation;
            }
        }

        private string material = "";
        private readonly Pad hole = new Pad { Geometry = PadGeometryType.NoGeometry, Parameters = new List<Value>(), OffsetX = 0, OffsetY = 0, Rotation = 0 };
        private Value platingPercentage = 0;
        private PadstackHoleRange holeRange;
        private readonly List<string> layerNames = new List<string>();
        private readonly Dictionary<KeyValuePair<string, PadType>, Pad> pads = new Dictionary<KeyValuePair<string, PadType>, Pad>();

        public static PadstackDefData Create() { return new PadstackDefData(); }

        public void SetMaterial(string material) { this.material = material; }

        public string GetMaterial() { return material; }

        public void SetHoleParameters(PadGeometryType geometry, List<Value> parameters, Value offsetX, Value offsetY, Value rotation)
        {
            hole.Geometry = geometry;
            hole.Parameters = parameters;
            hole.OffsetX = offsetX;
            hole.OffsetY = offsetY;
            hole.Rotation = rotation;
        }

        public void GetHoleParameters(out PadGeometryType geometry, out List<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation)
        {
            geometry = hole.Geometry;
            parameters = hole.Parameters;
            offsetX = hole.OffsetX;
            offsetY = hole.OffsetY;
            rotation = hole.Rotation;
        }

        public void SetHolePlatingPercentage(Value percentage) { platingPercentage = percentage; }

        public void SetHoleRange(PadstackHoleRange range) { holeRange = range; }

        public List<string> GetLayerNames() { return layerNames.ToList(); }

        public List<int> GetLayerIds() { return Enumerable.Range(0, layerNames.Count).ToList(); }

        private void SetPad(string layerName, PadType padType, Pad pad)
        {
            if (!layerNames.Contains(layerName))
            {
                layerNames.Add(layerName);
            }

            pads[new KeyValuePair<string, PadType>(layerName, padType)] = pad;
        }

        public void SetPadParameters(string layerName, PadType padType, PadGeometryType geometry, List<Value> parameters, Value offsetX, Value offsetY, Value rotation)
        {
            SetPad(layerName, padType, new Pad { Geometry = geometry, Parameters = parameters, OffsetX = offsetX, OffsetY = offsetY, Rotation = rotation });
        }

        public void SetPolygonalPadParameters(string layerName, PadType padType, PolygonData polygon, Value offsetX, Value offsetY, Value rotation)
        {
            SetPad(layerName, padType, new Pad { Geometry = PadGeometryType.Polygon, Polygon = polygon, OffsetX = offsetX, OffsetY = offsetY, Rotation = rotation });
        }

        /// <summary>False when the layer has no pad of this type given by its parameters.</summary>
        public bool GetPadParameters(string layerName, PadType padType, out PadGeometryType geometry, out List<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation)
        {
            var found = pads.TryGetValue(new KeyValuePair<string, PadType>(layerName, padType), out var pad) && pad.Polygon == null;
            geometry = found ? pad.Geometry : PadGeometryType.NoGeometry;
            parameters = found ? pad.Parameters : new List<Value>();
            offsetX = found ? pad.OffsetX : 0;
            offsetY = found ? pad.OffsetY : 0;
            rotation = found ? pad.Rotation : 0;
            return found;
        }

        /// <summary>False when the layer has no polygonal pad of this type.</summary>
        public bool GetPolygonalPadParameters(string layerName, PadType padType, out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation)
        {
            var found = pads.TryGetValue(new KeyValuePair<string, PadType>(layerName, padType), out var pad) && pad.Polygon != null;
            polygon = found ? pad.Polygon : null;
            offsetX = found ? pad.OffsetX : 0;
            offsetY = found ? pad.OffsetY : 0;
            rotation = found ? pad.Rotation : 0;
            return found;
        }

        public override string ToString()
        {
            return "material=" + ObjBase.Quote(material) + " hole=" + hole + " plating=" + platingPercentage + "% range=" + holeRange +
                   string.Concat(pads.Select(p => "; " + ObjBase.Quote(p.Key.Key) + " " + p.Key.Value + " " + p.Value));
        }
    }
}
