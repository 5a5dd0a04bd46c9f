// A stand-in for the Ansys EDB API (Ansys.Ansoft.Edb.Cell.Primitive): paths, polygons and padstack
// instances, kept in their layout and written by their database on save.
using Ansys.Ansoft.Edb.Definition;
using Ansys.Ansoft.Edb.Geometry;
using Ansys.Ansoft.Edb.Utility;
using System.Collections.Generic;
using System.Linq;

namespace Ansys.Ansoft.Edb.Cell.Primitive
{
    public enum PathEndCapStyle { Round }

    public enum PathCornerStyle { RoundCorner }

    public class Path : ObjBase
    {
        private string line;

        public static Path Create(Layout layout, string layerName, Net net, Value width, PathEndCapStyle endCap1,
            PathEndCapStyle endCap2, PathCornerStyle cornerStyle, PolygonData points)
        {
            var path = new Path
            {
                line = "path net=" + Quote(Net.NameOf(net)) + " layer=" + Quote(layerName) + " width=" + width + " ends=" +
                       endCap1 + "," + endCap2 + " corners=" + cornerStyle + " " + points
            };
            layout.Objects.Add(path);
            return path;
        }

        public override string ToString() { return line; }
    }

    /// <summary>A filled polygon with the voids cut out of it.</summary>
    public class Polygon : ObjBase
    {
        private string line;
        private readonly List<PolygonData> voids = new List<PolygonData>();

        public static Polygon Create(Layout layout, string layerName, Net net, PolygonData outline)
        {
            var polygon = new Polygon { line = "polygon net=" + Quote(Net.NameOf(net)) + " layer=" + Quote(layerName) + " " + outline };
            layout.Objects.Add(polygon);
            return polygon;
        }

        public void AddVoid(PolygonData outline) { voids.Add(outline); }

        public override string ToString() { return line + string.Concat(voids.Select(v => "; void " + v)); }
    }

    public class PadstackInstance : ObjBase
    {
        private readonly string name;
        private readonly Net net;
        private readonly PadstackDef definition;
        private readonly PointData position;
        private readonly Value rotation;
        private ILayerReadOnly topLayer, bottomLayer;
        private LayerMap layerMap;

        private PadstackInstance(string name, Net net, PadstackDef definition, PointData position, Value rotation)
        {
            this.name = name;
            this.net = net;
            this.definition = definition;
            this.position = position;
            this.rotation = rotation;
        }

        public static PadstackInstance Create(Layout layout, Net net, string name, PadstackDef definition, PointData position,
            Value rotation, Layer topLayer, Layer bottomLayer, Layer solderballLayer, LayerMap layerMap)
        {
            // The solderballLayer argument is dropped in this stub, unlike EDB, where the instance
            // keeps it as its solder-ball layer.
            var instance = new PadstackInstance(name, net, definition, position, rotation)
                { topLayer = topLayer, bottomLayer = bottomLayer, layerMap = layerMap };
            layout.Objects.Add(instance);
            return instance;
        }

        public string GetName() { return name; }

        public PadstackDef GetPadstackDef() { return definition; }

        public void SetLayerMap(LayerMap map) { layerMap = map; }

        public void SetLayerRange(ILayerReadOnly top, ILayerReadOnly bottom)
        {
            topLayer = top;
            bottomLayer = bottom;
        }

        public override string ToString()
        {
            return "padstack " + Quote(name) + " def=" + Quote(definition.GetName()) + " net=" + Quote(Net.NameOf(net)) +
                   " at " + position + " rotation=" + rotation + " layers=" + Quote(topLayer?.GetName() ?? "") + ".." +
                   Quote(bottomLayer?.GetName() ?? "") + " map=" + layerMap;
        }
    }
}
