// Stand-in for the host's PCB documents: the board model behind the PCB API (Pcb.cs), read from a
// plain JSON file in mils (see BoardFile below). Internal coordinates are 10000 units per mil.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PCB
{
    /// <summary>The host's PCB server: boards are loaded from their files once and kept per path.</summary>
    public partial class PcbServer : IPCB_ServerInterface
    {
        private readonly Dictionary<string, PcbBoard> boards = new Dictionary<string, PcbBoard>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The board of the client's current document when that document is a PCB, else null.</summary>
        public IPCB_Board GetCurrentPCBBoard()
        {
            var document = DXP.GlobalVars.Client?.GetCurrentView()?.GetOwnerDocument();
            if (document == null || !string.Equals(document.GetKind(), "PCB", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return LoadBoard(document.GetFileName());
        }

        /// <summary>Opens the board file (once); null when there is no such file.</summary>
        public IPCB_Board LoadBoard(string path)
        {
            path = Path.GetFullPath(path);
            if (!boards.TryGetValue(path, out var board))
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                boards[path] = board = PcbBoard.Load(path);
            }

            return board;
        }

        /// <summary>A board already loaded, or one the client has open as a document; else null.</summary>
        public IPCB_Board FindBoard(string path)
        {
            path = Path.GetFullPath(path);
            if (boards.TryGetValue(path, out var board))
            {
                return board;
            }

            var client = DXP.GlobalVars.Client as DXP.Client;
            return client?.GetDocumentByPath(path) != null ? LoadBoard(path) : null;
        }

        /// <summary>
        /// dimensionKind and creationMode are ignored in this stub, and only these seven object
        /// kinds can be made, with any other id throwing NotSupportedException; in the host's
        /// factory the creation mode decides whether the new object starts from the default
        /// settings.
        /// </summary>
        public IPCB_Primitive PCBObjectFactory(TObjectId objectId, TDimensionKind dimensionKind, TObjectCreationMode creationMode)
        {
            switch (objectId)
            {
                case TObjectId.ePadObject: return new PcbPad();
                case TObjectId.eViaObject: return new PcbVia();
                case TObjectId.eTrackObject: return new PcbTrack();
                case TObjectId.eArcObject: return new PcbArc();
                case TObjectId.eFillObject: return new PcbFill();
                case TObjectId.eComponentObject: return new PcbComponent();
                case TObjectId.eTextObject: return new PcbText();
                default: throw new NotSupportedException("cannot create a " + objectId);
            }
        }

        public IPCB_ContourMaker PCBContourMaker() { return new PcbContourMaker(); }
        public IPCB_ContourUtilities PCBContourUtilities() { return new PcbContourUtilities(); }
    }

    public partial class PcbBoard : IPCB_Board
    {
        public string FileName { get; set; }
        public int XOrigin { get; set; }
        public int YOrigin { get; set; }
        public PcbLayerStack Stack { get; } = new PcbLayerStack();
        /// <summary>Every board object in file order: nets, components, their pads, then free primitives.</summary>
        public List<PcbPrimitive> Objects { get; } = new List<PcbPrimitive>();

        public string GetState_FileName() { return FileName; }
        public int GetState_XOrigin() { return XOrigin; }
        public int GetState_YOrigin() { return YOrigin; }
        public IPCB_LayerStack GetState_LayerStack() { return Stack; }

        /// <summary>The stack's name for the layer, else the layer's id name (e.g. "MultiLayer", "Mechanical1").</summary>
        public string LayerName(V7_LayerBase layer)
        {
            return Stack.Find(layer)?.GetState_LayerName() ?? PcbLayerStack.DefaultName(layer);
        }

        public IPCB_BoardIterator BoardIterator_Create() { return new PcbIterator(() => Objects); }
        public void BoardIterator_Destroy(ref IPCB_BoardIterator iterator) { iterator = null; }
        public IPCB_SpatialIterator SpatialIterator_Create() { return new PcbIterator(() => Objects); }
        public void SpatialIterator_Destroy(ref IPCB_SpatialIterator iterator) { iterator = null; }

        /// <summary>Puts the object (and a component's objects) on the board.</summary>
        public void AddPCBObject(IPCB_Primitive primitive)
        {
            var item = (PcbPrimitive)primitive;
            item.Board = this;
            if (!Objects.Contains(item))
            {
                Objects.Add(item);
            }

            foreach (var member in (item as PcbComponent)?.Members.ToList() ?? new List<PcbPrimitive>())
            {
                AddPCBObject(member);
            }
        }

        public PcbNet FindNet(string name)
        {
            return string.IsNullOrEmpty(name) ? null : Objects.OfType<PcbNet>().FirstOrDefault(n => n.Name == name);
        }

        public static int ToUnits(double mil) { return (int)Math.Round(mil * 10000); }

        public static double ToMil(int units) { return units / 10000.0; }

        /// <summary>Reads a board file (BoardFile's shape); an unknown layer or net name is an error.</summary>
        public static PcbBoard Load(string path)
        {
            var file = JsonConvert.DeserializeObject<BoardFile>(File.ReadAllText(path)) ?? new BoardFile();
            var board = new PcbBoard { FileName = path, XOrigin = ToUnits(file.Origin?.X ?? 0), YOrigin = ToUnits(file.Origin?.Y ?? 0) };
            board.Stack.Build(file.Layers ?? new List<BoardFile.Layer>());
            foreach (var name in file.Nets ?? new List<string>())
            {
                board.AddPCBObject(new PcbNet { Name = name });
            }

            foreach (var c in file.Components ?? new List<BoardFile.Component>())
            {
                var component = new PcbComponent
                {
                    Layer = board.ResolveLayer(c.Layer ?? "TopLayer"), X = ToUnits(c.X), Y = ToUnits(c.Y), Rotation = c.Rotation,
                    Description = c.Description ?? "", Pattern = c.Footprint ?? "",
                };
                component.Name.Text = c.Designator ?? "";
                component.Comment.Text = c.Comment ?? "";
                component.Parameters.AddRange((c.Parameters ?? new Dictionary<string, string>()).Select(p => new PcbParameter(p.Key, p.Value)));
                board.AddPCBObject(component);
                foreach (var p in c.Pads ?? new List<BoardFile.Pad>())
                {
                    component.AddPCBObject(board.ReadPad(p));
                }
            }

            foreach (var p in file.Pads ?? new List<BoardFile.Pad>())
            {
                board.AddPCBObject(board.ReadPad(p));
            }

            foreach (var v in file.Vias ?? new List<BoardFile.Via>())
            {
                board.Add(new PcbVia
                {
                    Layer = TV6_Layer.eMultiLayer, X = ToUnits(v.X), Y = ToUnits(v.Y), Size = ToUnits(v.Size), HoleSize = ToUnits(v.HoleSize),
                    StartLayerName = v.StartLayer ?? board.Stack.Electrical().First().Name,
                    StopLayerName = v.StopLayer ?? board.Stack.Electrical().Last().Name,
                    PlaneConnection = ReadEnum(v.PlaneConnection, TPlaneConnectionStyle.eReliefConnectToPlane, "ConnectToPlane"),
                    ReliefAirGap = ToUnits(v.ReliefAirGap ?? 10), ReliefConductorWidth = ToUnits(v.ReliefConductorWidth ?? 10),
                }, v.Net, null);
            }

            foreach (var t in file.Tracks ?? new List<BoardFile.Track>())
            {
                board.Add(new PcbTrack { X1 = ToUnits(t.X1), Y1 = ToUnits(t.Y1), X2 = ToUnits(t.X2), Y2 = ToUnits(t.Y2), Width = ToUnits(t.Width) }, t.Net, t.Layer);
            }

            foreach (var a in file.Arcs ?? new List<BoardFile.Arc>())
            {
                board.Add(new PcbArc { CX = ToUnits(a.Cx), CY = ToUnits(a.Cy), Radius = ToUnits(a.Radius), StartAngle = a.StartAngle, EndAngle = a.EndAngle, Width = ToUnits(a.Width) }, a.Net, a.Layer);
            }

            foreach (var f in file.Fills ?? new List<BoardFile.Fill>())
            {
                board.Add(new PcbFill { X = ToUnits(f.X), Y = ToUnits(f.Y), Length = ToUnits(f.Length), Width = ToUnits(f.Width), Rotation = f.Rotation }, f.Net, f.Layer);
            }

            foreach (var p in file.Polygons ?? new List<BoardFile.Polygon>())
            {
                var polygon = new PcbPolygon();
                polygon.Segments.AddRange((p.Points ?? new List<BoardFile.Vertex>()).Select(v => new PolySegment
                {
                    Kind = v.Radius > 0 ? TPolySegmentType.ePolySegmentArc : TPolySegmentType.ePolySegmentLine,
                    Vx = ToUnits(v.X), Vy = ToUnits(v.Y), Cx = ToUnits(v.Cx), Cy = ToUnits(v.Cy), Radius = ToUnits(v.Radius), Angle1 = v.Angle1, Angle2 = v.Angle2,
                }));
                board.Add(polygon, p.Net, p.Layer);
            }

            foreach (var r in file.Regions ?? new List<BoardFile.Region>())
            {
                var region = new PcbRegion { Outline = ReadContour(r.Points) };
                region.Holes.AddRange((r.Holes ?? new List<List<BoardFile.Vertex>>()).Select(ReadContour));
                board.Add(region, r.Net, r.Layer);
            }

            for (var i = 0; i < board.Objects.Count; i++)
            {
                board.Objects[i].UniqueId = PcbPrimitive.NewUniqueId(PcbPrimitive.FileIds + i);
            }

            return board;
        }

        private static PcbContour ReadContour(List<BoardFile.Vertex> points)
        {
            var contour = new PcbContour();
            contour.Points.AddRange((points ?? new List<BoardFile.Vertex>()).Select(v => new PcbPoint(ToUnits(v.X), ToUnits(v.Y))));
            return contour;
        }

        private void Add(PcbPrimitive primitive, string net, string layer)
        {
            if (layer != null)
            {
                primitive.Layer = ResolveLayer(layer);
            }

            primitive.Net = ResolveNet(net);
            AddPCBObject(primitive);
        }

        private PcbNet ResolveNet(string name)
        {
            return string.IsNullOrEmpty(name) ? null : FindNet(name) ?? throw new InvalidDataException("unknown net " + name);
        }

        /// <summary>A layer by its stack name, or by its id name ("MultiLayer", "Mechanical1", "TopLayer", ...).</summary>
        public TV6_Layer ResolveLayer(string name)
        {
            var layer = Stack.Layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
            if (layer != null && layer.V6Layer != TV6_Layer.eNoLayer)
            {
                return layer.V6Layer;
            }

            if (Enum.TryParse("e" + name.Replace(" ", "").Replace("-", ""), true, out TV6_Layer id))
            {
                return id;
            }

            throw new InvalidDataException("unknown layer " + name);
        }

        private PcbPad ReadPad(BoardFile.Pad p)
        {
            var pad = new PcbPad
            {
                Name = p.Name ?? "", X = ToUnits(p.X), Y = ToUnits(p.Y), Rotation = p.Rotation,
                HoleSize = ToUnits(p.HoleSize), HoleWidth = ToUnits(p.HoleWidth), HoleRotation = p.HoleRotation,
                HoleType = ReadEnum(p.HoleType, TExtendedHoleType.eRoundHole, "Hole"), Plated = p.Plated ?? true,
                PlaneConnection = ReadEnum(p.PlaneConnection, TPlaneConnectionStyle.eReliefConnectToPlane, "ConnectToPlane"),
                ReliefAirGap = ToUnits(p.ReliefAirGap ?? 10), ReliefConductorWidth = ToUnits(p.ReliefConductorWidth ?? 10),
                Default = ReadPadShape(p),
            };
            pad.Layer = p.Layer != null ? ResolveLayer(p.Layer) : p.HoleSize > 0 ? TV6_Layer.eMultiLayer : TV6_Layer.eTopLayer;
            foreach (var entry in p.LayerShapes ?? new Dictionary<string, BoardFile.PadShape>())
            {
                var id = Stack.Layers.FirstOrDefault(l => string.Equals(l.Name, entry.Key, StringComparison.OrdinalIgnoreCase))?.V7Layer.ID
                         ?? (uint)ResolveLayer(entry.Key);
                pad.OnLayer[id] = ReadPadShape(entry.Value);
            }

            pad.Net = ResolveNet(p.Net);
            return pad;
        }

        private static PadShape ReadPadShape(BoardFile.PadShape s)
        {
            return new PadShape
            {
                Shape = ReadEnum(s.Shape, TShape.eRounded, "Shape"), XSize = ToUnits(s.XSize), YSize = ToUnits(s.YSize ?? s.XSize),
                XOffset = ToUnits(s.XOffset), YOffset = ToUnits(s.YOffset), CornerRadius = s.CornerRadius,
            };
        }

        /// <summary>Reads "relief", "Rectangular", "circle"... as eReliefConnectToPlane, eRectangular, eCircleShape.</summary>
        private static T ReadEnum<T>(string text, T fallback, string suffix) where T : struct
        {
            if (string.IsNullOrEmpty(text))
            {
                return fallback;
            }

            if (Enum.TryParse("e" + text, true, out T value) || Enum.TryParse("e" + text + suffix, true, out value))
            {
                return value;
            }

            throw new InvalidDataException("unknown " + typeof(T).Name + " " + text);
        }
    }

    /// <summary>The board file's shape. Lengths and coordinates are in mils, angles in degrees.</summary>
    public partial class BoardFile
    {
        public Point Origin { get; set; }
        /// <summary>The layer stack, top to bottom.</summary>
        public List<Layer> Layers { get; set; }
        public List<string> Nets { get; set; }
        public List<Component> Components { get; set; }
        /// <summary>Free pads (not in a component).</summary>
        public List<Pad> Pads { get; set; }
        public List<Via> Vias { get; set; }
        public List<Track> Tracks { get; set; }
        public List<Arc> Arcs { get; set; }
        public List<Fill> Fills { get; set; }
        public List<Polygon> Polygons { get; set; }
        public List<Region> Regions { get; set; }

        public class Point { public double X { get; set; } public double Y { get; set; } }

        /// <summary>Type: signal, plane, dielectric, overlay, solder or paste; Net: a plane's net.</summary>
        public class Layer
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public double Thickness { get; set; }
            public double DielectricConstant { get; set; }
            public string Material { get; set; }
            public string Net { get; set; }
        }

        public class Component
        {
            public string Designator { get; set; }
            public string Comment { get; set; }
            public string Description { get; set; }
            public string Footprint { get; set; }
            public string Layer { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Rotation { get; set; }
            public Dictionary<string, string> Parameters { get; set; }
            /// <summary>The component's pads, in board coordinates.</summary>
            public List<Pad> Pads { get; set; }
        }

        /// <summary>Shape: rounded, rectangular, octagonal, circle or roundedRectangular; CornerRadius in percent.</summary>
        public class PadShape
        {
            public string Shape { get; set; }
            public double XSize { get; set; }
            public double? YSize { get; set; }
            public double XOffset { get; set; }
            public double YOffset { get; set; }
            public int CornerRadius { get; set; }
        }

        /// <summary>Layer defaults to MultiLayer with a hole, else TopLayer. HoleType: round, square or slot.
        /// PlaneConnection: relief, direct or noConnect. LayerShapes: per-layer shapes by layer name.</summary>
        public class Pad : PadShape
        {
            public string Name { get; set; }
            public string Layer { get; set; }
            public string Net { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Rotation { get; set; }
            public double HoleSize { get; set; }
            public double HoleWidth { get; set; }
            public double HoleRotation { get; set; }
            public string HoleType { get; set; }
            public bool? Plated { get; set; }
            public string PlaneConnection { get; set; }
            public double? ReliefAirGap { get; set; }
            public double? ReliefConductorWidth { get; set; }
            public Dictionary<string, PadShape> LayerShapes { get; set; }
        }

        /// <summary>Start and stop layers default to the first and last electrical layers.</summary>
        public class Via
        {
            public string Net { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Size { get; set; }
            public double HoleSize { get; set; }
            public string StartLayer { get; set; }
            public string StopLayer { get; set; }
            public string PlaneConnection { get; set; }
            public double? ReliefAirGap { get; set; }
            public double? ReliefConductorWidth { get; set; }
        }

        public class Track
        {
            public string Layer { get; set; }
            public string Net { get; set; }
            public double X1 { get; set; }
            public double Y1 { get; set; }
            public double X2 { get; set; }
            public double Y2 { get; set; }
            public double Width { get; set; }
        }

        public class Arc
        {
            public string Layer { get; set; }
            public string Net { get; set; }
            public double Cx { get; set; }
            public double Cy { get; set; }
            public double Radius { get; set; }
            public double StartAngle { get; set; }
            public double EndAngle { get; set; }
            public double Width { get; set; }
        }

        /// <summary>A rectangle centred on X, Y: Length along X, Width along Y, then rotated.</summary>
        public class Fill
        {
            public string Layer { get; set; }
            public string Net { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Length { get; set; }
            public double Width { get; set; }
            public double Rotation { get; set; }
        }

        /// <summary>An outline vertex; with a Radius the edge to the next vertex is an arc around Cx, Cy
        /// from Angle1 to Angle2.</summary>
        public class Vertex
        {
            public double X { get; set; }
            public double Y { get; set; }
            public double Cx { get; set; }
            public double Cy { get; set; }
            public double Radius { get; set; }
            public double Angle1 { get; set; }
            public double Angle2 { get; set; }
        }

        public class Polygon
        {
            public string Layer { get; set; }
            public string Net { get; set; }
            public List<Vertex> Points { get; set; }
        }

        public class Region
        {
            public string Layer { get; set; }
            public string Net { get; set; }
            public List<Vertex> Points { get; set; }
            public List<List<Vertex>> Holes { get; set; }
        }
    }
}
