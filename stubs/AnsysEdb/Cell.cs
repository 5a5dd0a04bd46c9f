// A stand-in for the Ansys EDB API (Ansys.Ansoft.Edb.Cell, .Cell.Hierarchy): the cell and its
// layout, which keeps the layer stack, nets, primitives and components created in it.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Ansys.Ansoft.Edb.Geometry;
using Ansys.Ansoft.Edb.Utility;

namespace Ansys.Ansoft.Edb.Cell
{
    public enum CellType { CircuitCell }

    public enum LayerType { SignalLayer, DielectricLayer, SilkScreenLayer, SolderResistLayer, PasteLayer, OtherLayer }

    public enum LayerTypeSet { SignalLayerSet }

    public class Cell : ObjBase
    {
        private readonly string name;
        private readonly Layout layout = new Layout();

        private Cell(string name) { this.name = name; }

        public static Cell Create(Database database, CellType type, string name)
        {
            var cell = new Cell(name);
            database.Cells.Add(cell);
            return cell;
        }

        public Layout GetLayout() { return layout; }

        internal IEnumerable<string> GetLines()
        {
            return new[] { "cell " + Quote(name) }
                .Concat(layout.GetLayerCollection().Layers().Select(l => l.ToString()))
                .Concat(layout.Objects.Select(o => o.ToString()));
        }
    }

    /// <summary>The layer stack, nets, primitives, padstack instances and groups, in creation order.</summary>
    public class Layout : ObjBase
    {
        private LayerCollection layerCollection = new LayerCollection();
        internal readonly List<ObjBase> Objects = new List<ObjBase>();

        public LayerCollection GetLayerCollection() { return layerCollection; }

        public void SetLayerCollection(LayerCollection collection) { layerCollection = collection; }
    }

    public interface ILayerReadOnly
    {
        int GetLayerId();
        string GetName();
        bool IsNull();
    }

    public class Layer : ObjBase, ILayerReadOnly
    {
        internal int Id = -1;
        protected readonly string Name;
        internal readonly LayerType Type;

        protected Layer(string name, LayerType type)
        {
            Name = name;
            Type = type;
        }

        public static Layer FindByName(LayerCollection collection, string name)
        {
            return collection.Layers().FirstOrDefault(l => l.Name == name) ?? new Layer(name, LayerType.OtherLayer) { isNull = true };
        }

        public int GetLayerId() { return Id; }

        public string GetName() { return Name; }

        public override string ToString() { return "layer " + Id + " " + Quote(Name) + " " + Type; }
    }

    public class StackupLayer : Layer
    {
        private readonly Value thickness, elevation;
        private readonly string material;
        private Color? color;

        private StackupLayer(string name, LayerType type, Value thickness, Value elevation, string material) : base(name, type)
        {
            this.thickness = thickness;
            this.elevation = elevation;
            this.material = material;
        }

        public static StackupLayer Create(string name, LayerType type, Value thickness, Value elevation, string material)
        {
            return new StackupLayer(name, type, thickness, elevation, material);
        }

        public void SetColor(Color color) { this.color = color; }

        public override string ToString()
        {
            return base.ToString() + " thickness=" + thickness + " elevation=" + elevation + " material=" + Quote(material) +
                   (color == null ? "" : " color=" + color.Value.Name);
        }
    }

    /// <summary>Layers from top to bottom; each gets the next id when it is added.</summary>
    public class LayerCollection
    {
        private readonly List<Layer> layers = new List<Layer>();

        public void AddLayerBottom(Layer layer)
        {
            layer.Id = layers.Count;
            layers.Add(layer);
        }

        internal IEnumerable<Layer> Layers() { return layers; }

        public IEnumerable<ILayerReadOnly> Layers(LayerTypeSet set)
        {
            // The set argument is ignored in this stub, and only signal layers are returned
            // whatever set is passed, whereas EDB returns the layers of the given set.
            return layers.Where(l => l.Type == LayerType.SignalLayer);
        }
    }

    public class Net : ObjBase
    {
        private readonly string name;

        private Net(string name) { this.name = name; }

        public static Net Create(Layout layout, string name)
        {
            var net = new Net(name);
            layout.Objects.Add(net);
            return net;
        }

        /// <summary>The net's name as written on the objects connected to it; empty for no net.</summary>
        internal static string NameOf(Net net) { return net == null || net.IsNull() ? "" : net.name; }

        public override string ToString() { return "net " + Quote(name); }
    }
}

namespace Ansys.Ansoft.Edb.Cell.Hierarchy
{

    public class ComponentGroup : ObjBase
    {
        private readonly string name, definitionName;
        private readonly List<Primitive.PadstackInstance> members = new List<Primitive.PadstackInstance>();
        private Layer placementLayer;
        private PointData location;
        private Value rotation;
        private string value = "";

        private ComponentGroup(string name, string definitionName)
        {
            this.name = name;
            this.definitionName = definitionName;
        }

        public static ComponentGroup Create(Layout layout, string name, string definitionName)
        {
            var group = new ComponentGroup(name, definitionName);
            layout.Objects.Add(group);
            return group;
        }

        public void AddMember(Primitive.PadstackInstance member) { members.Add(member); }

        public void SetPlacementLayer(Layer layer) { placementLayer = layer; }

        public void SetLocation(PointData location, Value rotation)
        {
            this.location = location;
            this.rotation = rotation;
        }

        public void SetValue(string value) { this.value = value; }

        public override string ToString()
        {
            return "component " + Quote(name) + " definition=" + Quote(definitionName) + " placement=" +
                   Quote(placementLayer?.GetName() ?? "") + " at " + location + " rotation=" + rotation + " value=" + Quote(value) + " pins=" + string.Join(",", members.Select(m => Quote(m.GetName())));
        }
    }
}
