// Stand-in for the host's PCB server API (namespace PCB): the layer, object and iterator types, the
// board and primitive interfaces and the static ...Helper classes the plug-ins call, written from
// their callers. The objects behind them are the board model in PcbBoard.cs, read from a JSON file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCB
{
    /// <summary>Board layers. Signal layer n of the stack (from 0) is eTopLayer + n, the last is eBottomLayer.</summary>
    public enum TV6_Layer
    {
        eNoLayer = 0,
        eTopLayer = 1,
        eMidLayer1 = 2,
        eBottomLayer = 32,
        eInternalPlane1 = 40,
        eInternalPlane2 = 41,
        eTopOverlay = 60,
        eBottomOverlay = 61,
        eTopPaste = 62,
        eBottomPaste = 63,
        eTopSolder = 64,
        eBottomSolder = 65,
        eMechanical1 = 70,
        eMechanical2 = 71,
        eKeepOutLayer = 90,
        eMultiLayer = 100,
        eV6_TopLayer = eTopLayer,
        eV6_BottomLayer = eBottomLayer,
        eV6_MultiLayer = eMultiLayer,
    }

    public enum TObjectId
    {
        eNoObject, eArcObject, ePadObject, eViaObject, eTrackObject, eTextObject, eFillObject, eNetObject,
        eComponentObject, ePolyObject, eRegionObject, eSplitPlaneObject,
    }

    public enum TIterationMethod { eProcessAll, eProcessFree, eProcessComponents }

    public enum TShape { eNoShape, eRounded, eRectangular, eOctagonal, eCircleShape, eRoundedRectangular }

    public enum TExtendedHoleType { eRoundHole, eSquareHole, eSlotHole }

    public enum TExtendedDrillType { eDrilledHole, ePunchedHole, eLaserDrilledHole }

    public enum TPlaneConnectionStyle { eNoConnect, eReliefConnectToPlane, eDirectConnectToPlane }

    public enum TPolySegmentType { ePolySegmentLine, ePolySegmentArc }

    public enum TDimensionKind { eNoDimension }

    public enum TObjectCreationMode { eCreate_Default }

    /// <summary>A set of object kinds for an iterator's object filter; an empty set matches nothing.</summary>
    public partial class TObjectSet
    {
        private readonly HashSet<TObjectId> ids = new HashSet<TObjectId>();

        public TObjectSet() { }
        public TObjectSet(IEnumerable<TObjectId> objectIds) { ids.UnionWith(objectIds); }

        public void Add(TObjectId objectId) { ids.Add(objectId); }
        public bool Contains(TObjectId objectId) { return ids.Contains(objectId); }
    }

    /// <summary>A set of V6 layers for an iterator's layer filter.</summary>
    public partial class TV6_LayerSet
    {
        private readonly HashSet<TV6_Layer> layers;

        public TV6_LayerSet(IEnumerable<TV6_Layer> layers) { this.layers = new HashSet<TV6_Layer>(layers); }

        public bool Contains(TV6_Layer layer) { return layers.Contains(layer); }
    }

    public static partial class PCBConstant
    {
        public static TV6_LayerSet V6AllLayersSet { get; } =
            new TV6_LayerSet(Enumerable.Range(0, (int)TV6_Layer.eMultiLayer + 1).Select(i => (TV6_Layer)i));
    }

    /// <summary>
    /// A layer's id: a V6 layer's id is its TV6_Layer value; a dielectric layer of the stack gets
    /// DielectricBase + its index among the dielectrics.
    /// </summary>
    public partial class V7_LayerBase : IEquatable<V7_LayerBase>
    {
        public const uint DielectricBase = 0x10000;

        public V7_LayerBase(uint id) { ID = id; }

        public uint ID { get; }

        public bool Equals(V7_LayerBase other) { return other != null && other.ID == ID; }
        public override bool Equals(object obj) { return Equals(obj as V7_LayerBase); }
        public override int GetHashCode() { return (int)ID; }
        public override string ToString() { return ID < DielectricBase ? ((TV6_Layer)ID).ToString() : "Dielectric" + (ID - DielectricBase + 1); }
    }

    public partial class V7_Layer : V7_LayerBase
    {
        public V7_Layer(uint id) : base(id) { }
        public V7_Layer(V7_LayerBase layer) : base(layer.ID) { }
        public V7_Layer(TV6_Layer layer) : base((uint)layer) { }

        private bool Between(TV6_Layer first, TV6_Layer last) { return ID >= (uint)first && ID <= (uint)last; }

        public bool IsDielectricLayer() { return ID >= DielectricBase; }
        public bool IsSignalLayer() { return Between(TV6_Layer.eTopLayer, TV6_Layer.eBottomLayer); }
        public bool InInternalPlanes() { return ID >= (uint)TV6_Layer.eInternalPlane1 && ID < (uint)TV6_Layer.eInternalPlane1 + 16; }
        public bool IsElectricalLayer() { return IsSignalLayer() || InInternalPlanes(); }
        public bool IsOverlayLayer() { return Between(TV6_Layer.eTopOverlay, TV6_Layer.eBottomOverlay); }
        public bool IsPasteMaskLayer() { return Between(TV6_Layer.eTopPaste, TV6_Layer.eBottomPaste); }
        public bool IsSolderMaskLayer() { return Between(TV6_Layer.eTopSolder, TV6_Layer.eBottomSolder); }
    }

    /// <summary>A set of layers for a board iterator's layer filter (AddFilter_IPCB_LayerSet).</summary>
    public partial interface IPCB_LayerSet
    {
        IPCB_LayerSet Include(V7_LayerBase layer);
        bool Contains(V7_LayerBase layer);
    }

    public static partial class LayerSet
    {
        public static IPCB_LayerSet AllLayers() { return new PcbLayerSet(null); }
        public static IPCB_LayerSet EmptySet() { return new PcbLayerSet(new HashSet<uint>()); }
    }

    public partial class PcbLayerSet : IPCB_LayerSet
    {
        private readonly HashSet<uint> ids; // null: every layer

        public PcbLayerSet(HashSet<uint> ids) { this.ids = ids; }

        public IPCB_LayerSet Include(V7_LayerBase layer) { ids?.Add(layer.ID); return this; }
        public bool Contains(V7_LayerBase layer) { return ids == null || ids.Contains(layer.ID); }
    }

    /// <summary>One vertex of a polygon outline; an arc segment runs from this vertex to the next.</summary>
    public partial struct PolySegment
    {
        public TPolySegmentType Kind;
        public int Vx, Vy, Cx, Cy, Radius;
        public double Angle1, Angle2;
    }

    // ---- layers and layer stack ----

    public partial interface IPCB_LayerObject
    {
        string GetState_LayerName();
    }

    public partial interface IPCB_ElectricalLayer : IPCB_LayerObject
    {
        int GetState_CopperThickness();
    }

    public partial interface IPCB_InternalPlane : IPCB_ElectricalLayer
    {
        string GetState_NetName();
    }

    public partial interface IPCB_DielectricLayer : IPCB_LayerObject
    {
        double GetState_DielectricConstant();
        int GetState_DielectricHeight();
        string GetState_DielectricMaterial();
    }

    public partial interface IPCB_LayerStack
    {
        /// <summary>Walks every layer of the stack, top to bottom, until filtered.</summary>
        IPCB_LayerObjectIterator Iterator();
    }

    public partial interface IPCB_LayerIterator
    {
        void SetBeforeFirst();
        bool First();
        bool Next();
        V7_LayerBase Layer();
    }

    public partial interface IPCB_LayerObjectIterator : IPCB_LayerIterator
    {
        IPCB_LayerObject LayerObject();
        void AddFilter_ElectricalLayers();
    }

    public static partial class IPCB_LayerObjectHelper
    {
        public static TV6_Layer V6_LayerID(IPCB_LayerObject layer) { return ((PcbLayerObject)layer).V6Layer; }
        public static V7_LayerBase V7_LayerID(IPCB_LayerObject layer) { return ((PcbLayerObject)layer).V7Layer; }
    }

    public static partial class IPCB_LayerStackHelper
    {
        /// <summary>The stack's layer object for a V6 layer, or null when the stack has none.</summary>
        public static IPCB_LayerObject LayerObject(IPCB_LayerStack stack, TV6_Layer layer)
        {
            return ((PcbLayerStack)stack).Find(new V7_Layer(layer));
        }
    }

    public static partial class IPCB_LayerIteratorHelper
    {
        public static void AddFilter_ElectricalLayers(IPCB_LayerObjectIterator iterator) { iterator.AddFilter_ElectricalLayers(); }
    }

    public static partial class IPCB_LayerObjectIteratorHelper
    {
        public static IPCB_LayerObject LayerObject(IPCB_LayerObjectIterator iterator) { return iterator.LayerObject(); }
    }

    // ---- server ----

    public partial interface IPCB_ServerInterface
    {
        IPCB_Board GetCurrentPCBBoard();
        IPCB_Primitive PCBObjectFactory(TObjectId objectId, TDimensionKind dimensionKind, TObjectCreationMode creationMode);
        IPCB_ContourMaker PCBContourMaker();
        IPCB_ContourUtilities PCBContourUtilities();
    }

    public static partial class GlobalVars
    {
        public static IPCB_ServerInterface PCBServer { get; set; } = new PcbServer();
    }

    public static partial class IPCB_ServerInterfaceHelper
    {
        public static IPCB_Board LoadPCBBoardByPath(IPCB_ServerInterface server, string path) { return ((PcbServer)server).LoadBoard(path); }
        public static IPCB_Board GetPCBBoardByPath(IPCB_ServerInterface server, string path) { return ((PcbServer)server).FindBoard(path); }
    }

    // ---- board and iterators ----

    public partial interface IPCB_Board
    {
        string GetState_FileName();
        int GetState_XOrigin();
        int GetState_YOrigin();
        IPCB_LayerStack GetState_LayerStack();
        string LayerName(V7_LayerBase layer);
        IPCB_BoardIterator BoardIterator_Create();
        void BoardIterator_Destroy(ref IPCB_BoardIterator iterator);
        IPCB_SpatialIterator SpatialIterator_Create();
        void SpatialIterator_Destroy(ref IPCB_SpatialIterator iterator);
        void AddPCBObject(IPCB_Primitive primitive);
    }

    public partial interface IPCB_AbstractIterator
    {
        void AddFilter_ObjectSet(TObjectSet objectSet);
        void AddFilter_LayerSet(TV6_LayerSet layerSet);
        IPCB_Primitive FirstPCBObject();
        IPCB_Primitive NextPCBObject();
    }

    public partial interface IPCB_BoardIterator : IPCB_AbstractIterator
    {
        void AddFilter_IPCB_LayerSet(IPCB_LayerSet layerSet);
        void AddFilter_Method(TIterationMethod method);
    }

    public partial interface IPCB_SpatialIterator : IPCB_BoardIterator
    {
        /// <summary>Keeps objects whose bounds meet the rectangle.</summary>
        void AddFilter_Area(int x1, int y1, int x2, int y2);
    }

    public partial interface IPCB_GroupIterator : IPCB_AbstractIterator
    {
        /// <summary>Drops the filters: every object of the group.</summary>
        void SetState_FilterAll();
    }

    public static partial class IPCB_BoardHelper
    {
        public static IPCB_BoardIterator BoardIterator_Create(IPCB_Board board) { return board.BoardIterator_Create(); }
        public static void BoardIterator_Destroy(IPCB_Board board, ref IPCB_BoardIterator iterator) { board.BoardIterator_Destroy(ref iterator); }
        public static IPCB_SpatialIterator SpatialIterator_Create(IPCB_Board board) { return board.SpatialIterator_Create(); }
        public static void SpatialIterator_Destroy(IPCB_Board board, ref IPCB_SpatialIterator iterator) { board.SpatialIterator_Destroy(ref iterator); }
    }

    public static partial class IPCB_BoardIteratorHelper
    {
        public static void AddFilter_Method(IPCB_BoardIterator iterator, TIterationMethod method) { iterator.AddFilter_Method(method); }
    }

    public static partial class IPCB_AbstractIteratorHelper
    {
        public static void AddFilter_ObjectSet(IPCB_AbstractIterator iterator, TObjectSet objectSet) { iterator.AddFilter_ObjectSet(objectSet); }
        public static void AddFilter_LayerSet(IPCB_AbstractIterator iterator, TV6_LayerSet layerSet) { iterator.AddFilter_LayerSet(layerSet); }
        public static IPCB_Primitive FirstPCBObject(IPCB_AbstractIterator iterator) { return iterator.FirstPCBObject(); }
        public static IPCB_Primitive NextPCBObject(IPCB_AbstractIterator iterator) { return iterator.NextPCBObject(); }
    }

    public static partial class IPCB_GroupHelper
    {
        public static IPCB_GroupIterator GroupIterator_Create(IPCB_Group group) { return group.GroupIterator_Create(); }
        public static void GroupIterator_Destroy(IPCB_Group group, ref IPCB_GroupIterator iterator) { group.GroupIterator_Destroy(ref iterator); }
    }

    // ---- primitives ----

    public partial interface IPCB_Primitive
    {
        TObjectId GetState_ObjectID();
        string GetState_UniqueId();
        TV6_Layer GetState_Layer();
        void SetState_Layer(TV6_Layer layer);
        bool GetState_InNet();
        IPCB_Net GetState_Net();
        void SetState_Net(IPCB_Net net);
        IPCB_Board GetState_Board();
        /// <summary>The component the primitive belongs to, or null for a free primitive.</summary>
        IPCB_Component GetState_Component();
    }

    public static partial class IPCB_PrimitiveHelper
    {
        public static TObjectId GetState_ObjectID(IPCB_Primitive primitive) { return primitive.GetState_ObjectID(); }
        public static TV6_Layer GetState_Layer(IPCB_Primitive primitive) { return primitive.GetState_Layer(); }
        public static V7_LayerBase GetState_V7Layer(IPCB_Primitive primitive) { return new V7_Layer(primitive.GetState_Layer()); }
        /// <summary>A copy that belongs to no board list and no component.</summary>
        public static IPCB_Primitive Replicate(IPCB_Primitive primitive) { return ((PcbPrimitive)primitive).Replicate(); }
    }

    public partial interface IPCB_Text : IPCB_Primitive
    {
        string GetState_Text();
        void SetState_Text(string text);
    }

    public partial interface IPCB_Group : IPCB_Primitive
    {
        IPCB_GroupIterator GroupIterator_Create();
        void GroupIterator_Destroy(ref IPCB_GroupIterator iterator);
        void AddPCBObject(IPCB_Primitive primitive);
    }

    /// <summary>A net; its group holds every board object on the net.</summary>
    public partial interface IPCB_Net : IPCB_Group
    {
        string GetState_Name();
        void SetState_Name(string name);
    }

    public partial interface IPCB_Component : IPCB_Group
    {
        IPCB_Text GetState_Name();
        IPCB_Text GetState_Comment();
        string GetState_SourceDescription();
        string GetState_DescriptorString();
        string GetState_Pattern();
        void SetState_Pattern(string pattern);
        int GetState_XLocation();
        int GetState_YLocation();
        void SetState_XLocation(int x);
        void SetState_YLocation(int y);
        double GetState_Rotation();
        void SetState_Board(IPCB_Board board);
    }

    public partial interface IPCB_PrimitiveParameters
    {
        void SwitchToCurrentVariant();
    }

    public partial interface IPCB_ParameterList
    {
        int GetCount();
    }

    public partial interface IPCB_Parameter
    {
        string GetName();
        string GetValue();
    }

    public static partial class IPCB_PrimitiveParametersHelper
    {
        public static IPCB_ParameterList ExportToList(IPCB_PrimitiveParameters parameters) { return ((PcbComponent)parameters).ExportToList(); }
    }

    public static partial class IPCB_ParameterListHelper
    {
        public static IPCB_Parameter GetByIndex(IPCB_ParameterList list, int index) { return ((PcbParameterList)list).Items[index]; }
    }

    public partial interface IPCB_Track : IPCB_Primitive
    {
        int GetState_X1();
        int GetState_Y1();
        int GetState_X2();
        int GetState_Y2();
        int GetState_Width();
    }

    public partial interface IPCB_Arc : IPCB_Primitive
    {
        int GetState_CenterX();
        int GetState_CenterY();
        int GetState_Radius();
        double GetState_StartAngle();
        double GetState_EndAngle();
        int GetState_StartX();
        int GetState_StartY();
        int GetState_EndX();
        int GetState_EndY();
        int GetState_LineWidth();
    }

    public partial interface IPCB_RectangularPrimitive : IPCB_Primitive
    {
        double GetState_Rotation();
    }

    /// <summary>A rectangle centred on its location: Length along X and Width along Y before rotation.</summary>
    public partial interface IPCB_Fill : IPCB_RectangularPrimitive
    {
        int GetState_LocationX();
        int GetState_LocationY();
        int GetState_Length();
        int GetState_Width();
    }

    public partial interface IPCB_Polygon : IPCB_Primitive
    {
        int GetState_PointCount();
    }

    public static partial class IPCB_PolygonHelper
    {
        public static PolySegment GetState_Segments(IPCB_Polygon polygon, int index) { return ((PcbPolygon)polygon).Segments[index]; }
    }

    public partial interface IPCB_Region : IPCB_Primitive
    {
        IPCB_Contour GetMainContour();
        int GetState_HoleCount();
        IPCB_Contour GetState_Holes(int index);
    }

    public partial interface IPCB_Via : IPCB_Primitive
    {
        int GetState_XLocation();
        int GetState_YLocation();
        int GetState_Size();
        int GetState_HoleSize();
        /// <summary>The via's size on a layer between its start and stop layers, else 0.</summary>
        int GetState_SizeOnLayer(V7_LayerBase layer);
        bool GetState_IsConnectedToPlane(uint layerId);
        int GetState_ReliefAirGap();
        int GetState_ReliefConductorWidth();
    }

    public static partial class IPCB_ViaHelper
    {
        public static IPCB_LayerObject GetState_StartLayer(IPCB_Via via) { return ((PcbVia)via).StartLayer(); }
        public static IPCB_LayerObject GetState_StopLayer(IPCB_Via via) { return ((PcbVia)via).StopLayer(); }
        /// <summary>
        /// The layer argument is ignored: this stub gives the via's one stored style for every
        /// layer, while the host's call answers for the layer it is given.
        /// </summary>
        public static TPlaneConnectionStyle PlaneConnectionStyleForLayer(IPCB_Via via, TV6_Layer layer) { return ((PcbVia)via).PlaneConnection; }
    }

    public partial interface IPCB_Pad : IPCB_Primitive
    {
        string GetState_Name();
        void SetState_Name(string name);
        string GetState_PinDescriptorString();
        int GetState_XLocation();
        int GetState_YLocation();
        void SetState_XLocation(int x);
        void SetState_YLocation(int y);
        double GetState_Rotation();
        void SetState_Rotation(double rotation);
        int GetState_HoleSize();
        void SetState_HoleSize(int size);
        int GetState_HoleWidth();
        void SetState_HoleWidth(int width);
        double GetState_HoleRotation();
        void SetState_HoleRotation(double rotation);
        TExtendedHoleType GetState_HoleType();
        void SetState_HoleType(TExtendedHoleType holeType);
        TExtendedDrillType GetState_DrillType();
        void SetState_DrillType(TExtendedDrillType drillType);
        bool GetState_Plated();
        /// <summary>The layers the pad has a shape on: every electrical layer for a multilayer pad, else its own layer.</summary>
        IPCB_LayerIterator DefinitionLayerIterator();
        TShape GetState_ShapeOnLayer(V7_LayerBase layer);
        int GetState_XSizeOnLayer(V7_LayerBase layer);
        int GetState_YSizeOnLayer(V7_LayerBase layer);
        TShape GetState_StackShapeOnLayer(V7_LayerBase layer);
        void SetState_StackShapeOnLayer(V7_LayerBase layer, TShape shape);
        int GetState_XStackSizeOnLayer(V7_LayerBase layer);
        void SetState_XStackSizeOnLayer(V7_LayerBase layer, int size);
        int GetState_YStackSizeOnLayer(V7_LayerBase layer);
        void SetState_YStackSizeOnLayer(V7_LayerBase layer, int size);
        int GetState_XPadOffsetOnLayer(TV6_Layer layer);
        int GetState_YPadOffsetOnLayer(TV6_Layer layer);
        /// <summary>True when the pad's net is the net of the internal plane with this layer id.</summary>
        bool GetState_IsConnectedToPlane(uint layerId);
        int GetState_ReliefAirGap();
        int GetState_ReliefConductorWidth();
    }

    public partial interface IPCB_Pad2 : IPCB_Pad
    {
        /// <summary>Corner radius as a percentage of half the smaller side (rounded rectangles).</summary>
        int GetState_CRPercentageOnLayer(V7_LayerBase layer);
    }

    public static partial class IPCB_PadHelper
    {
        /// <summary>
        /// As with vias, the layer argument is ignored and the pad's one stored style comes back
        /// for every layer, unlike the host, which answers for the given layer.
        /// </summary>
        public static TPlaneConnectionStyle PlaneConnectionStyleForLayer(IPCB_Pad pad, TV6_Layer layer) { return ((PcbPad)pad).PlaneConnection; }
    }

    // ---- contours ----

    /// <summary>A closed outline; coordinates in board units.</summary>
    public partial interface IPCB_Contour
    {
        int GetState_Count();
        int GetState_PointX(int index);
        int GetState_PointY(int index);
    }

    /// <summary>Outlines of a primitive on a layer: contour 0 is the outer one, holes follow.</summary>
    public partial interface IPCB_GeometricPolygon
    {
        int GetState_Count();
        IPCB_Contour GetState_Contour(int index);
    }

    public partial interface IPCB_ContourMaker
    {
        IPCB_GeometricPolygon MakeContour(IPCB_Primitive primitive, int expansion, TV6_Layer layer);
    }

    public static partial class IPCB_ContourMakerHelper
    {
        public static IPCB_GeometricPolygon MakeContour(IPCB_ContourMaker maker, IPCB_Primitive primitive, int expansion, TV6_Layer layer)
        {
            return maker.MakeContour(primitive, expansion, layer);
        }
    }

    public partial interface IPCB_ContourUtilities
    {
        /// <summary>True when the outer outlines overlap or touch.</summary>
        bool GeometricPolygonsTouch(IPCB_GeometricPolygon a, IPCB_GeometricPolygon b);
    }
}
