// Stand-in for the host's PCB objects: layer stack, primitives, groups and iterators behind the PCB
// API (Pcb.cs). Coordinates and sizes are board units (10000 per mil); angles are degrees.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PCB
{
    // ---- layers ----

    public partial class PcbLayerObject : IPCB_LayerObject
    {
        public string Name { get; set; }
        public TV6_Layer V6Layer { get; set; }
        public V7_Layer V7Layer { get; set; }
        public int Thickness { get; set; }
        public string GetState_LayerName() { return Name; }
    }

    public partial class PcbElectricalLayer : PcbLayerObject, IPCB_ElectricalLayer
    {
        public int GetState_CopperThickness() { return Thickness; }
    }

    public partial class PcbPlaneLayer : PcbElectricalLayer, IPCB_InternalPlane
    {
        public string NetName { get; set; }
        public string GetState_NetName() { return NetName; }
    }

    /// <summary>Dielectric and solder mask layers.</summary>
    public partial class PcbDielectricLayer : PcbLayerObject, IPCB_DielectricLayer
    {
        public double DielectricConstant { get; set; }
        public string Material { get; set; }
        public double GetState_DielectricConstant() { return DielectricConstant; }
        public int GetState_DielectricHeight() { return Thickness; }
        public string GetState_DielectricMaterial() { return Material; }
    }

    public partial class PcbLayerStack : IPCB_LayerStack
    {
        public List<PcbLayerObject> Layers { get; } = new List<PcbLayerObject>();

        public IPCB_LayerObjectIterator Iterator() { return new PcbLayerIterator(Layers.Select(l => Tuple.Create<V7_LayerBase, PcbLayerObject>(l.V7Layer, l))); }

        public PcbLayerObject Find(V7_LayerBase layer) { return Layers.FirstOrDefault(l => l.V7Layer.Equals(layer)); }

        public IEnumerable<PcbLayerObject> Electrical() { return Layers.Where(l => l.V7Layer.IsElectricalLayer()); }

        /// <summary>The id name of a layer outside the stack, without the leading "e".</summary>
        public static string DefaultName(V7_LayerBase layer)
        {
            return layer.ID >= V7_LayerBase.DielectricBase ? layer.ToString()
                : Enum.GetNames(typeof(TV6_Layer)).Where(n => !n.StartsWith("eV6_")).FirstOrDefault(n => (uint)(TV6_Layer)Enum.Parse(typeof(TV6_Layer), n) == layer.ID)?.Substring(1)
                  ?? "Layer" + layer.ID;
        }

        /// <summary>
        /// Gives the file's layers their ids: signal layers from eTopLayer on, the last one eBottomLayer;
        /// planes from eInternalPlane1; overlay, solder and paste layers above the first signal layer
        /// are the top ones, the rest the bottom ones; dielectrics get V7 dielectric ids.
        /// </summary>
        public void Build(List<BoardFile.Layer> layers)
        {
            int signals = layers.Count(l => Is(l, "signal")), firstSignal = layers.FindIndex(l => Is(l, "signal"));
            int signal = 0, plane = 0, dielectric = 0;
            for (var i = 0; i < layers.Count; i++)
            {
                var l = layers[i];
                var top = firstSignal < 0 || i < firstSignal;
                PcbLayerObject layer;
                switch ((l.Type ?? "").ToLowerInvariant())
                {
                    case "signal":
                        layer = new PcbElectricalLayer { V6Layer = signal == signals - 1 && signal > 0 ? TV6_Layer.eBottomLayer : TV6_Layer.eTopLayer + signal };
                        signal++;
                        break;
                    case "plane":
                        layer = new PcbPlaneLayer { V6Layer = TV6_Layer.eInternalPlane1 + plane++, NetName = l.Net };
                        break;
                    case "dielectric":
                        layer = new PcbDielectricLayer { V7Layer = new V7_Layer(V7_LayerBase.DielectricBase + (uint)dielectric++) };
                        break;
                    case "solder":
                        layer = new PcbDielectricLayer { V6Layer = top ? TV6_Layer.eTopSolder : TV6_Layer.eBottomSolder };
                        break;
                    case "overlay":
                        layer = new PcbLayerObject { V6Layer = top ? TV6_Layer.eTopOverlay : TV6_Layer.eBottomOverlay };
                        break;
                    case "paste":
                        layer = new PcbLayerObject { V6Layer = top ? TV6_Layer.eTopPaste : TV6_Layer.eBottomPaste };
                        break;
                    default:
                        throw new InvalidDataException("unknown layer type " + l.Type + " of " + l.Name);
                }

                layer.Name = l.Name;
                layer.Thickness = PcbBoard.ToUnits(l.Thickness);
                layer.V7Layer = layer.V7Layer ?? new V7_Layer(layer.V6Layer);
                if (layer is PcbDielectricLayer d)
                {
                    d.DielectricConstant = l.DielectricConstant;
                    d.Material = l.Material ?? "";
                }

                Layers.Add(layer);
            }
        }

        private static bool Is(BoardFile.Layer layer, string type) { return string.Equals(layer.Type, type, StringComparison.OrdinalIgnoreCase); }
    }

    /// <summary>Walks layers (with their stack objects when known); First/Next or SetBeforeFirst then Next.</summary>
    public partial class PcbLayerIterator : IPCB_LayerObjectIterator
    {
        private List<Tuple<V7_LayerBase, PcbLayerObject>> items;
        private int index = -1;

        public PcbLayerIterator(IEnumerable<Tuple<V7_LayerBase, PcbLayerObject>> items) { this.items = items.ToList(); }

        public void AddFilter_ElectricalLayers() { items = items.Where(i => new V7_Layer(i.Item1).IsElectricalLayer()).ToList(); }
        public void SetBeforeFirst() { index = -1; }
        public bool First() { index = 0; return index < items.Count; }
        public bool Next() { index++; return index < items.Count; }
        public V7_LayerBase Layer() { return items[index].Item1; }
        public IPCB_LayerObject LayerObject() { return items[index].Item2; }
    }

    // ---- iterators ----

    /// <summary>
    /// Board, spatial and group iterator over a snapshot taken at FirstPCBObject. Object, layer, method
    /// and area filters each replace the one before; no object filter means every kind, an empty object
    /// set none. Nets (which have no layer) pass layer filters; components and nets pass method filters.
    /// </summary>
    public partial class PcbIterator : IPCB_SpatialIterator, IPCB_GroupIterator
    {
        private readonly Func<IEnumerable<PcbPrimitive>> source;
        private TObjectSet objectSet;
        private Func<V7_LayerBase, bool> layerFilter;
        private TIterationMethod method = TIterationMethod.eProcessAll;
        private int[] area;
        private List<PcbPrimitive> items;
        private int index;

        public PcbIterator(Func<IEnumerable<PcbPrimitive>> source) { this.source = source; }

        public void AddFilter_ObjectSet(TObjectSet set) { objectSet = set; }
        public void AddFilter_LayerSet(TV6_LayerSet set) { layerFilter = l => l.ID < V7_LayerBase.DielectricBase && set.Contains((TV6_Layer)l.ID); }
        public void AddFilter_IPCB_LayerSet(IPCB_LayerSet set) { layerFilter = set.Contains; }
        public void AddFilter_Method(TIterationMethod value) { method = value; }
        public void AddFilter_Area(int x1, int y1, int x2, int y2) { area = new[] { Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2) }; }

        public void SetState_FilterAll()
        {
            objectSet = null;
            layerFilter = null;
            method = TIterationMethod.eProcessAll;
            area = null;
        }

        private bool Matches(PcbPrimitive p)
        {
            if (objectSet != null && !objectSet.Contains(p.GetState_ObjectID()))
            {
                return false;
            }

            if (layerFilter != null && !(p is PcbNet) && !layerFilter(new V7_Layer(p.Layer)))
            {
                return false;
            }

            if (!(p is PcbGroup) && method != TIterationMethod.eProcessAll && (p.Component == null) != (method == TIterationMethod.eProcessFree))
            {
                return false;
            }

            if (area != null)
            {
                var b = p.Bounds();
                return b != null && b[0] <= area[2] && b[2] >= area[0] && b[1] <= area[3] && b[3] >= area[1];
            }

            return true;
        }

        public IPCB_Primitive FirstPCBObject()
        {
            items = source().Where(Matches).ToList();
            index = 0;
            return items.Count > 0 ? items[0] : null;
        }

        public IPCB_Primitive NextPCBObject()
        {
            return items != null && ++index < items.Count ? items[index] : null;
        }
    }

    // ---- primitives ----

    public abstract partial class PcbPrimitive : IPCB_Primitive
    {
        private static int lastId;

        public PcbBoard Board { get; set; }
        public PcbComponent Component { get; set; }
        public PcbNet Net { get; set; }
        public TV6_Layer Layer { get; set; } = TV6_Layer.eTopLayer;
        public string UniqueId { get; set; } = NewUniqueId(++lastId);

        /// <summary>
        /// Where the ids of a board file's objects start: they count on from here in file order, so
        /// every copy of a file has the same ids, as a saved document keeps its objects' ids.
        /// </summary>
        public const long FileIds = 25L * 26 * 26 * 26 * 26 * 26 * 26 * 26;

        /// <summary>Eight capital letters for the number: new objects count up from 1.</summary>
        public static string NewUniqueId(long n)
        {
            var chars = new char[8];
            for (var i = 7; i >= 0; i--, n /= 26)
            {
                chars[i] = (char)('A' + n % 26);
            }

            return new string(chars);
        }

        public abstract TObjectId GetState_ObjectID();
        public string GetState_UniqueId() { return UniqueId; }
        public TV6_Layer GetState_Layer() { return Layer; }
        public void SetState_Layer(TV6_Layer layer) { Layer = layer; }
        public bool GetState_InNet() { return Net != null; }
        public IPCB_Net GetState_Net() { return Net; }
        public void SetState_Net(IPCB_Net net) { Net = (PcbNet)net; }
        public IPCB_Board GetState_Board() { return Board; }
        public IPCB_Component GetState_Component() { return Component; }

        /// <summary>Bounds {x1, y1, x2, y2} for area filters; null when the object has none.</summary>
        public abstract int[] Bounds();

        public virtual PcbPrimitive Replicate()
        {
            var copy = (PcbPrimitive)MemberwiseClone();
            copy.Component = null;
            copy.UniqueId = NewUniqueId(++lastId);
            return copy;
        }

        protected static int[] Around(int x, int y, int rx, int ry) { return new[] { x - rx, y - ry, x + rx, y + ry }; }

        protected static int[] Enclosing(IEnumerable<PcbPoint> points)
        {
            var list = points.ToList();
            return list.Count == 0 ? null : new[] { list.Min(p => p.X), list.Min(p => p.Y), list.Max(p => p.X), list.Max(p => p.Y) };
        }
    }

    public partial class PcbText : PcbPrimitive, IPCB_Text
    {
        public string Text { get; set; } = "";
        public override TObjectId GetState_ObjectID() { return TObjectId.eTextObject; }
        public string GetState_Text() { return Text; }
        public void SetState_Text(string text) { Text = text; }
        /// <summary>
        /// A text has no bounds in this stub, so a text never passes an area filter, unlike the
        /// host, whose spatial iterator finds texts by their bounding rectangle.
        /// </summary>
        public override int[] Bounds() { return null; }
    }

    public abstract partial class PcbGroup : PcbPrimitive, IPCB_Group
    {
        public abstract IEnumerable<PcbPrimitive> GroupMembers();
        public IPCB_GroupIterator GroupIterator_Create() { return new PcbIterator(GroupMembers); }
        /// <summary>
        /// This stub only sets the caller's variable to null and releases nothing, whereas the host
        /// frees the group iterator it created.
        /// </summary>
        public void GroupIterator_Destroy(ref IPCB_GroupIterator iterator) { iterator = null; }
        public abstract void AddPCBObject(IPCB_Primitive primitive);
    }

    public partial class PcbNet : PcbGroup, IPCB_Net
    {
        public PcbNet() { Layer = TV6_Layer.eNoLayer; }

        public string Name { get; set; }
        public override TObjectId GetState_ObjectID() { return TObjectId.eNetObject; }
        public string GetState_Name() { return Name; }
        public void SetState_Name(string name) { Name = name; }
        public override int[] Bounds() { return null; }

        /// <summary>Every board object on this net.</summary>
        public override IEnumerable<PcbPrimitive> GroupMembers() { return Board?.Objects.Where(o => o.Net == this) ?? Enumerable.Empty<PcbPrimitive>(); }
        public override void AddPCBObject(IPCB_Primitive primitive) { ((PcbPrimitive)primitive).Net = this; }
    }

    public partial class PcbParameter : IPCB_Parameter
    {
        private readonly string name, value;
        public PcbParameter(string name, string value) { this.name = name; this.value = value; }
        public string GetName() { return name; }
        public string GetValue() { return value; }
    }

    public partial class PcbParameterList : IPCB_ParameterList
    {
        public List<PcbParameter> Items { get; } = new List<PcbParameter>();
        public int GetCount() { return Items.Count; }
    }

    public partial class PcbComponent : PcbGroup, IPCB_Component, IPCB_PrimitiveParameters
    {
        public PcbText Name { get; } = new PcbText();
        public PcbText Comment { get; } = new PcbText();
        public string Description { get; set; } = "";
        public string Pattern { get; set; } = "";
        public int X { get; set; }
        public int Y { get; set; }
        public double Rotation { get; set; }
        public List<PcbPrimitive> Members { get; } = new List<PcbPrimitive>();
        public List<PcbParameter> Parameters { get; } = new List<PcbParameter>();

        public override TObjectId GetState_ObjectID() { return TObjectId.eComponentObject; }
        public IPCB_Text GetState_Name() { return Name; }
        public IPCB_Text GetState_Comment() { return Comment; }
        public string GetState_SourceDescription() { return Description; }
        /// <summary>"R1 (10k)": designator and comment.</summary>
        public string GetState_DescriptorString() { return Name.Text + " (" + Comment.Text + ")"; }
        public string GetState_Pattern() { return Pattern; }
        public void SetState_Pattern(string pattern) { Pattern = pattern; }
        public int GetState_XLocation() { return X; }
        public int GetState_YLocation() { return Y; }
        public void SetState_XLocation(int x) { X = x; }
        public void SetState_YLocation(int y) { Y = y; }
        public double GetState_Rotation() { return Rotation; }
        public void SetState_Board(IPCB_Board board) { Board = (PcbBoard)board; }
        /// <summary>
        /// This stub does nothing, so the component keeps its parameters as loaded, unlike the
        /// host, which switches the component to the board's current variant.
        /// </summary>
        public void SwitchToCurrentVariant() { }

        public PcbParameterList ExportToList()
        {
            var list = new PcbParameterList();
            list.Items.AddRange(Parameters);
            return list;
        }

        public override IEnumerable<PcbPrimitive> GroupMembers() { return Members; }

        /// <summary>Makes the object one of the component's; on the board too when the component is.</summary>
        public override void AddPCBObject(IPCB_Primitive primitive)
        {
            var item = (PcbPrimitive)primitive;
            item.Component = this;
            Members.Add(item);
            if (Board != null && Board.Objects.Contains(this))
            {
                Board.AddPCBObject(item);
            }
        }

        public override int[] Bounds() { return Enclosing(Members.Select(m => m.Bounds()).Where(b => b != null).SelectMany(b => new[] { new PcbPoint(b[0], b[1]), new PcbPoint(b[2], b[3]) })) ?? Around(X, Y, 0, 0); }
    }

    public partial class PcbTrack : PcbPrimitive, IPCB_Track
    {
        public int X1 { get; set; }
        public int Y1 { get; set; }
        public int X2 { get; set; }
        public int Y2 { get; set; }
        public int Width { get; set; }

        public override TObjectId GetState_ObjectID() { return TObjectId.eTrackObject; }
        public int GetState_X1() { return X1; }
        public int GetState_Y1() { return Y1; }
        public int GetState_X2() { return X2; }
        public int GetState_Y2() { return Y2; }
        public int GetState_Width() { return Width; }
        public override int[] Bounds() { return new[] { Math.Min(X1, X2) - Width / 2, Math.Min(Y1, Y2) - Width / 2, Math.Max(X1, X2) + Width / 2, Math.Max(Y1, Y2) + Width / 2 }; }
    }

    public partial class PcbArc : PcbPrimitive, IPCB_Arc
    {
        public int CX { get; set; }
        public int CY { get; set; }
        public int Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public int Width { get; set; }

        public override TObjectId GetState_ObjectID() { return TObjectId.eArcObject; }
        public int GetState_CenterX() { return CX; }
        public int GetState_CenterY() { return CY; }
        public int GetState_Radius() { return Radius; }
        public double GetState_StartAngle() { return StartAngle; }
        public double GetState_EndAngle() { return EndAngle; }
        public int GetState_StartX() { return PcbGeometry.OnCircle(CX, CY, Radius, StartAngle).X; }
        public int GetState_StartY() { return PcbGeometry.OnCircle(CX, CY, Radius, StartAngle).Y; }
        public int GetState_EndX() { return PcbGeometry.OnCircle(CX, CY, Radius, EndAngle).X; }
        public int GetState_EndY() { return PcbGeometry.OnCircle(CX, CY, Radius, EndAngle).Y; }
        public int GetState_LineWidth() { return Width; }
        public override int[] Bounds() { return Around(CX, CY, Radius + Width / 2, Radius + Width / 2); }
    }

    public partial class PcbFill : PcbPrimitive, IPCB_Fill
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Length { get; set; }
        public int Width { get; set; }
        public double Rotation { get; set; }

        public override TObjectId GetState_ObjectID() { return TObjectId.eFillObject; }
        public int GetState_LocationX() { return X; }
        public int GetState_LocationY() { return Y; }
        public int GetState_Length() { return Length; }
        public int GetState_Width() { return Width; }
        public double GetState_Rotation() { return Rotation; }
        public override int[] Bounds() { return Enclosing(PcbGeometry.Fill(this, 0).Points); }
    }

    public partial class PcbPolygon : PcbPrimitive, IPCB_Polygon
    {
        public List<PolySegment> Segments { get; } = new List<PolySegment>();

        public override TObjectId GetState_ObjectID() { return TObjectId.ePolyObject; }
        public int GetState_PointCount() { return Segments.Count; }
        public override int[] Bounds() { return Enclosing(PcbGeometry.Outline(Segments).Points); }
    }

    public partial class PcbRegion : PcbPrimitive, IPCB_Region
    {
        public PcbContour Outline { get; set; } = new PcbContour();
        public List<PcbContour> Holes { get; } = new List<PcbContour>();

        public override TObjectId GetState_ObjectID() { return TObjectId.eRegionObject; }
        public IPCB_Contour GetMainContour() { return Outline; }
        public int GetState_HoleCount() { return Holes.Count; }
        public IPCB_Contour GetState_Holes(int index) { return Holes[index]; }
        public override int[] Bounds() { return Enclosing(Outline.Points); }
    }

    public partial class PcbVia : PcbPrimitive, IPCB_Via
    {
        public PcbVia() { Layer = TV6_Layer.eMultiLayer; }

        public int X { get; set; }
        public int Y { get; set; }
        public int Size { get; set; }
        public int HoleSize { get; set; }
        public string StartLayerName { get; set; }
        public string StopLayerName { get; set; }
        public TPlaneConnectionStyle PlaneConnection { get; set; } = TPlaneConnectionStyle.eReliefConnectToPlane;
        public int ReliefAirGap { get; set; }
        public int ReliefConductorWidth { get; set; }

        public override TObjectId GetState_ObjectID() { return TObjectId.eViaObject; }
        public int GetState_XLocation() { return X; }
        public int GetState_YLocation() { return Y; }
        public int GetState_Size() { return Size; }
        public int GetState_HoleSize() { return HoleSize; }
        public int GetState_ReliefAirGap() { return ReliefAirGap; }
        public int GetState_ReliefConductorWidth() { return ReliefConductorWidth; }
        public override int[] Bounds() { return Around(X, Y, Size / 2, Size / 2); }

        private PcbLayerObject ByName(string name) { return Board?.Stack.Layers.FirstOrDefault(l => l.Name == name); }
        public IPCB_LayerObject StartLayer() { return ByName(StartLayerName); }
        public IPCB_LayerObject StopLayer() { return ByName(StopLayerName); }

        public int GetState_SizeOnLayer(V7_LayerBase layer)
        {
            var layers = Board?.Stack.Layers;
            var at = layers?.FindIndex(l => l.V7Layer.Equals(layer)) ?? -1;
            int start = layers?.IndexOf(ByName(StartLayerName)) ?? -1, stop = layers?.IndexOf(ByName(StopLayerName)) ?? -1;
            return at >= 0 && at >= Math.Min(start, stop) && at <= Math.Max(start, stop) && new V7_Layer(layer).IsElectricalLayer() ? Size : 0;
        }

        public bool GetState_IsConnectedToPlane(uint layerId) { return GetState_SizeOnLayer(new V7_LayerBase(layerId)) > 0 && PcbPad.PlaneHasNet(Board, layerId, Net); }
    }

    /// <summary>A pad's shape on one layer.</summary>
    public partial class PadShape
    {
        public TShape Shape { get; set; } = TShape.eRounded;
        public int XSize { get; set; }
        public int YSize { get; set; }
        public int XOffset { get; set; }
        public int YOffset { get; set; }
        public int CornerRadius { get; set; }
        public PadShape Copy() { return (PadShape)MemberwiseClone(); }
    }

    public partial class PcbPad : PcbPrimitive, IPCB_Pad2
    {
        public string Name { get; set; } = "";
        public int X { get; set; }
        public int Y { get; set; }
        public double Rotation { get; set; }
        public int HoleSize { get; set; }
        public int HoleWidth { get; set; }
        public double HoleRotation { get; set; }
        public TExtendedHoleType HoleType { get; set; }
        public TExtendedDrillType DrillType { get; set; }
        public bool Plated { get; set; } = true;
        public TPlaneConnectionStyle PlaneConnection { get; set; } = TPlaneConnectionStyle.eReliefConnectToPlane;
        public int ReliefAirGap { get; set; }
        public int ReliefConductorWidth { get; set; }
        /// <summary>The shape on every layer the pad is on, unless OnLayer holds one for that layer id.</summary>
        public PadShape Default { get; set; } = new PadShape();
        public Dictionary<uint, PadShape> OnLayer { get; private set; } = new Dictionary<uint, PadShape>();

        public override TObjectId GetState_ObjectID() { return TObjectId.ePadObject; }
        public string GetState_Name() { return Name; }
        public void SetState_Name(string name) { Name = name; }
        /// <summary>"R1-1" for pad 1 of R1; a free pad's name alone.</summary>
        public string GetState_PinDescriptorString() { return Component == null ? Name : Component.Name.Text + "-" + Name; }
        public int GetState_XLocation() { return X; }
        public int GetState_YLocation() { return Y; }
        public void SetState_XLocation(int x) { X = x; }
        public void SetState_YLocation(int y) { Y = y; }
        public double GetState_Rotation() { return Rotation; }
        public void SetState_Rotation(double rotation) { Rotation = rotation; }
        public int GetState_HoleSize() { return HoleSize; }
        public void SetState_HoleSize(int size) { HoleSize = size; }
        public int GetState_HoleWidth() { return HoleWidth; }
        public void SetState_HoleWidth(int width) { HoleWidth = width; }
        public double GetState_HoleRotation() { return HoleRotation; }
        public void SetState_HoleRotation(double rotation) { HoleRotation = rotation; }
        public TExtendedHoleType GetState_HoleType() { return HoleType; }
        public void SetState_HoleType(TExtendedHoleType holeType) { HoleType = holeType; }
        public TExtendedDrillType GetState_DrillType() { return DrillType; }
        public void SetState_DrillType(TExtendedDrillType drillType) { DrillType = drillType; }
        public bool GetState_Plated() { return Plated; }
        public int GetState_ReliefAirGap() { return ReliefAirGap; }
        public int GetState_ReliefConductorWidth() { return ReliefConductorWidth; }

        public bool IsOn(V7_LayerBase layer)
        {
            return Layer == TV6_Layer.eMultiLayer ? new V7_Layer(layer).IsElectricalLayer() : layer.ID == (uint)Layer;
        }

        /// <summary>The shape on the layer, or null when the pad is not on it.</summary>
        public PadShape ShapeOn(V7_LayerBase layer)
        {
            return !IsOn(layer) ? null : OnLayer.TryGetValue(layer.ID, out var shape) ? shape : Default;
        }

        private PadShape Editable(V7_LayerBase layer)
        {
            return OnLayer.TryGetValue(layer.ID, out var shape) ? shape : OnLayer[layer.ID] = Default.Copy();
        }

        public IPCB_LayerIterator DefinitionLayerIterator()
        {
            IEnumerable<V7_LayerBase> layers = Layer != TV6_Layer.eMultiLayer ? new[] { new V7_Layer(Layer) }
                : Board != null ? Board.Stack.Electrical().Select(l => (V7_LayerBase)l.V7Layer)
                : OnLayer.Keys.Select(id => new V7_LayerBase(id));
            return new PcbLayerIterator(layers.Select(l => Tuple.Create(l, Board?.Stack.Find(l))));
        }

        public TShape GetState_ShapeOnLayer(V7_LayerBase layer) { return ShapeOn(layer)?.Shape ?? TShape.eNoShape; }
        public int GetState_XSizeOnLayer(V7_LayerBase layer) { return ShapeOn(layer)?.XSize ?? 0; }
        public int GetState_YSizeOnLayer(V7_LayerBase layer) { return ShapeOn(layer)?.YSize ?? 0; }
        public TShape GetState_StackShapeOnLayer(V7_LayerBase layer) { return GetState_ShapeOnLayer(layer); }
        public void SetState_StackShapeOnLayer(V7_LayerBase layer, TShape shape) { Editable(layer).Shape = shape; }
        public int GetState_XStackSizeOnLayer(V7_LayerBase layer) { return GetState_XSizeOnLayer(layer); }
        public void SetState_XStackSizeOnLayer(V7_LayerBase layer, int size) { Editable(layer).XSize = size; }
        public int GetState_YStackSizeOnLayer(V7_LayerBase layer) { return GetState_YSizeOnLayer(layer); }
        public void SetState_YStackSizeOnLayer(V7_LayerBase layer, int size) { Editable(layer).YSize = size; }
        public int GetState_XPadOffsetOnLayer(TV6_Layer layer) { return ShapeOn(new V7_Layer(layer))?.XOffset ?? 0; }
        public int GetState_YPadOffsetOnLayer(TV6_Layer layer) { return ShapeOn(new V7_Layer(layer))?.YOffset ?? 0; }
        public int GetState_CRPercentageOnLayer(V7_LayerBase layer) { return ShapeOn(layer)?.CornerRadius ?? 0; }
        public bool GetState_IsConnectedToPlane(uint layerId) { return IsOn(new V7_LayerBase(layerId)) && PlaneHasNet(Board, layerId, Net); }

        /// <summary>True when the board's internal plane with this id carries the net.</summary>
        public static bool PlaneHasNet(PcbBoard board, uint layerId, PcbNet net)
        {
            var plane = board?.Stack.Find(new V7_LayerBase(layerId)) as PcbPlaneLayer;
            return plane != null && net != null && plane.NetName == net.Name;
        }

        public override int[] Bounds()
        {
            var size = (int)(Math.Sqrt(Math.Pow(Default.XSize, 2) + Math.Pow(Default.YSize, 2)) / 2) + Math.Abs(Default.XOffset) + Math.Abs(Default.YOffset);
            return Around(X, Y, size, size);
        }

        public override PcbPrimitive Replicate()
        {
            var copy = (PcbPad)base.Replicate();
            copy.Default = Default.Copy();
            copy.OnLayer = OnLayer.ToDictionary(e => e.Key, e => e.Value.Copy());
            return copy;
        }
    }
}
