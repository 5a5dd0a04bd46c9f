/*
 * Writes a PCB board into a new EDB database in a fixed order of stages. The layer stack comes
 * first, because it fills the signal-layer set that later queries use. Then come every net, tracks
 * and arcs as paths, shapes as polygons, vias, components with their pads, the remaining pads, and
 * finally the save. Nets, padstack definitions and pad instances are cached in dictionaries, so
 * each is created once. Components must be added before the board-wide pad loop so their pads keep
 * the nets inferred from touching pads. The database is closed and progress finished even when a
 * stage throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ansys.Ansoft.Edb.Cell;
using Ansys.Ansoft.Edb.Cell.Hierarchy;
using Ansys.Ansoft.Edb.Cell.Primitive;
using Ansys.Ansoft.Edb.Definition;
using Ansys.Ansoft.Edb.Geometry;
using Ansys.Ansoft.Edb.Utility;
using DXP;
using PCB;
using Melnotro.Ansys.Exporter.Types;
using Database = Ansys.Ansoft.Edb.Database;
using Path = Ansys.Ansoft.Edb.Cell.Primitive.Path;
using Point = System.Windows.Point;

namespace Melnotro.Ansys.Exporter
{
    /// <summary>
    /// Writes the board to an EDB database: the layer stack with its materials, the nets, paths from
    /// tracks and arcs, polygons from fills, polygons and regions, padstacks for vias and pads, and
    /// the components.
    /// </summary>
    public class AnsysConverter : IAnsysConverter
    {
        private IPCB_Board board;
        private Database database;
        private Layout layout;
        /// <summary>
        /// Filled by AddLayers with signal layers only; tracks, arcs, fills, polygons and regions
        /// are queried over this set, so copper on other layers is not exported.
        /// </summary>
        private IPCB_LayerSet electricalLayers;
        /// <summary>
        /// Net name to EDB net; null and empty names never enter.
        /// </summary>
        private readonly Dictionary<string, Net> nets = new Dictionary<string, Net>();
        // Definitions with equal content share one padstack definition.
        private readonly Dictionary<int, PadstackDef> padstackDefs = new Dictionary<int, PadstackDef>();
        /// <summary>
        /// Keyed by the pad object, so a pad already added through its component is not created
        /// again by the board-wide pad loop, and the net chosen on that first call stays.
        /// </summary>
        private readonly Dictionary<IPCB_Pad, PadstackInstance> padInstances = new Dictionary<IPCB_Pad, PadstackInstance>();

        public void SavePCBToEDB(IServerDocumentView pcbDocView, IPCB_ServerInterface serverInterface, IPCB_Board sourceBoard, string outputFileName)
        {
            board = sourceBoard;
            // Stored in static fields of AnsysHelper before any of its conversions run, and shared
            // by every later call.
            AnsysHelper.OriginX = board.GetState_XOrigin();
            AnsysHelper.OriginY = board.GetState_YOrigin();
            // The total of seven matches the seven ProgressStep calls below.
            ProgressReportingService.Start("Exporting to Ansys EDB", 7);
            // Created before the try, so the finally block runs only once a database exists to
            // close.
            database = Database.Create(outputFileName);
            try
            {
                // The cell takes the board's file name without extension; for example,
                // "Main.PcbDoc" gives "Main".
                layout = Cell.Create(database, CellType.CircuitCell, System.IO.Path.GetFileNameWithoutExtension(board.GetState_FileName())).GetLayout();
                // Must run first, because it builds the layer collection and electricalLayers that
                // every later query and layer lookup relies on.
                AddLayers();
                ProgressReportingService.ProgressStep();

                // Creates every board net up front, so nets that own no copper still appear in the
                // database.
                foreach (IPCB_Net pcbNet in board.GetBoardObjects(LayerSet.AllLayers(), TObjectId.eNetObject))
                {
                    GetNet(pcbNet.GetState_Name());
                }
                ProgressReportingService.ProgressStep();

                AddTracks();
                // Each arc becomes its own open path: one ArcData in the list, with false leaving
                // the polygon data unclosed.
                foreach (IPCB_Arc pcbArc in board.GetBoardObjects(electricalLayers, TObjectId.eArcObject))
                {
                    Path.Create(layout, PcbHelper.GetPrimitiveLayerName(board, pcbArc), GetNet(pcbArc), AnsysHelper.ToMilStr(pcbArc.GetState_LineWidth()),
                        PathEndCapStyle.Round, PathEndCapStyle.Round, PathCornerStyle.RoundCorner,
                        PolygonData.CreateFromArcs(new List<ArcData> { pcbArc.ToArcData() }, false));
                }
                ProgressReportingService.ProgressStep();

                AddShapes();
                ProgressReportingService.ProgressStep();

                // Vias are taken from all layers, and vias with equal definition data share one
                // padstack definition named on its first use.
                foreach (IPCB_Via pcbVia in board.GetBoardObjects(LayerSet.AllLayers(), TObjectId.eViaObject))
                {
                    var def = GetPadstackDef(AnsysHelper.CreatePadStackDefData(board, pcbVia, false), "Via");
                    var via = PadstackInstance.Create(layout, GetNet(pcbVia), "", def,
                        AnsysHelper.ToPointData(pcbVia.GetState_XLocation(), pcbVia.GetState_YLocation()), 0, null, null, null, null);
                    AnsysHelper.SetLayerMapping(layout, via, false);
                }
                ProgressReportingService.ProgressStep();

                var contourMaker = serverInterface.PCBContourMaker();
                // Must come before the pad loop: component pads are created here with inferred
                // nets, and the loop below finds them in padInstances and leaves them as they are.
                AddComponents(contourMaker, serverInterface.PCBContourUtilities());
                foreach (IPCB_Pad pcbPad in board.GetBoardObjects(LayerSet.AllLayers(), TObjectId.ePadObject))
                {
                    // The net name passed here only matters for pads not yet created, that is,
                    // pads outside any component.
                    AddPad(pcbPad, contourMaker, pcbPad.GetState_Net()?.GetState_Name());
                }
                ProgressReportingService.ProgressStep();

                database.Save();
                ProgressReportingService.ProgressStep();
            }
            finally
            {
                // Runs on success and on failure, so the database is always closed and the
                // progress report ended once creation succeeded.
                database.Close();
                ProgressReportingService.Finish();
            }
        }

        /// <summary>The stack from top to bottom; each layer stands on the thickness of those below it.</summary>
        private void AddLayers()
        {
            // Collects the stack in the iterator's order, which the summary above takes as top to
            // bottom.
            var pcbLayers = new List<IPCB_LayerObject>();
            var layerIterator = board.GetState_LayerStack().Iterator();
            layerIterator.SetBeforeFirst();
            while (layerIterator.Next())
            {
                pcbLayers.Add(IPCB_LayerObjectIteratorHelper.LayerObject(layerIterator));
            }

            electricalLayers = LayerSet.EmptySet();
            var layerCollection = new LayerCollection();
            // Elevation starts at the full stack height and drops by each layer's thickness before
            // that layer is created, so it marks the layer's lower face; with thicknesses 1.4, 10
            // and 1.4, the layers get elevations 11.4, 1.4 and 0.
            double elevation = pcbLayers.Sum(l => GetThickness(l));
            foreach (var pcbLayer in pcbLayers)
            {
                var thickness = GetThickness(pcbLayer);
                var layerType = AnsysHelper.GetLayerType(pcbLayer);
                var materialName = AnsysHelper.GetLayerMaterialName(pcbLayer);
                // Each dielectric keeps its own permittivity in a material of its own.
                if (layerType == LayerType.DielectricLayer)
                {
                    // For example, material "FR-4" on layer "Dielectric 1" becomes
                    // "FR-4_Dielectric 1".
                    materialName += "_" + pcbLayer.GetState_LayerName();
                }
                // Materials without the suffix are shared by name across layers, so an existing
                // one is reused and not created again.
                if (MaterialDef.FindByName(database, materialName).IsNull())
                {
                    AnsysHelper.CreateLayerMaterial(database, pcbLayer, materialName);
                }
                if (layerType == LayerType.SignalLayer)
                {
                    // Only layers typed SignalLayer join the set that later object queries use.
                    electricalLayers.Include(IPCB_LayerObjectHelper.V7_LayerID(pcbLayer));
                }

                elevation -= thickness;
                var layer = StackupLayer.Create(pcbLayer.GetState_LayerName(), layerType, AnsysHelper.ToMilStr(thickness),
                    AnsysHelper.ToMilStr(elevation), materialName);
                var color = AnsysHelper.GetLayerDefaultColor(pcbLayer);
                if (color != null)
                {
                    layer.SetColor(color.Value);
                }
                // Adding each layer at the bottom, in top-to-bottom order, keeps the EDB stack in
                // board order.
                layerCollection.AddLayerBottom(layer);
            }

            layout.SetLayerCollection(layerCollection);
        }

        /// <summary>
        /// Copper thickness for electrical layers, dielectric height for dielectric layers, and
        /// zero for any other layer, which then adds nothing to the elevation.
        /// </summary>
        private static double GetThickness(IPCB_LayerObject pcbLayer)
        {
            return (pcbLayer as IPCB_ElectricalLayer)?.GetState_CopperThickness() ?? (pcbLayer as IPCB_DielectricLayer)?.GetState_DielectricHeight() ?? 0;
        }

        /// <summary>The net of that name, created on first use; null for no net.</summary>
        private Net GetNet(string netName)
        {
            if (string.IsNullOrEmpty(netName))
            {
                return null;
            }
            if (!nets.TryGetValue(netName, out var net))
            {
                nets[netName] = net = Net.Create(layout, netName);
            }
            return net;
        }

        /// <summary>
        /// A primitive with no net yields a null name through the null-conditional chain, and so a
        /// null net.
        /// </summary>
        private Net GetNet(IPCB_Primitive pcbPrimitive)
        {
            return GetNet(pcbPrimitive.GetState_Net()?.GetState_Name());
        }

        /// <summary>Tracks of one net, layer and width joined end to end into paths.</summary>
        private void AddTracks()
        {
            // The query is deferred and is enumerated once, by GroupBy below.
            var tracks = board.GetBoardObjects(electricalLayers, TObjectId.eTrackObject).Cast<IPCB_Track>().Select(t => new Track
            {
                LayerName = PcbHelper.GetPrimitiveLayerName(board, t),
                NetName = t.GetState_Net()?.GetState_Name(),
                LineWidth = t.GetState_Width(),
                P1 = new Point(t.GetState_X1(), t.GetState_Y1()),
                P2 = new Point(t.GetState_X2(), t.GetState_Y2()),
            });
            // Tracks that differ in net, layer or width never share a path, since one path carries
            // one net and one width.
            foreach (var group in tracks.GroupBy(t => Tuple.Create(t.NetName, t.LayerName, t.LineWidth)))
            {
                foreach (var chain in PathUtils.GenerateTrackPaths(group))
                {
                    // The chain starts at the end of its first track that the second does not share.
                    var point = chain.Count == 1 ? chain[0].P1 : PathUtils.GetTrackOppositeEnd(PathUtils.GetTracksCommonPoint(chain[0], chain[1]), chain[0]);
                    // Each track becomes a straight segment from the current point to its far end,
                    // so reversed tracks still chain; for A (0,0)-(10,0) then B (10,10)-(10,0),
                    // the start is (0,0) and the segments run to (10,0) and then to (10,10).
                    var segments = new List<ArcData>();
                    foreach (var track in chain)
                    {
                        var next = PathUtils.GetTrackOppositeEnd(point, track);
                        segments.Add(AnsysHelper.GetArcData(point, next));
                        point = next;
                    }
                    // Item2 is the layer name, Item1 the net name and Item3 the width.
                    Path.Create(layout, group.Key.Item2, GetNet(group.Key.Item1), AnsysHelper.ToMilStr(group.Key.Item3),
                        PathEndCapStyle.Round, PathEndCapStyle.Round, PathCornerStyle.RoundCorner, PolygonData.CreateFromArcs(segments, false));
                }
            }
        }

        /// <summary>Fills, polygon outlines and regions with their holes, as EDB polygons.</summary>
        private void AddShapes()
        {
            foreach (IPCB_Fill pcbFill in board.GetBoardObjects(electricalLayers, TObjectId.eFillObject))
            {
                Polygon.Create(layout, PcbHelper.GetPrimitiveLayerName(board, pcbFill), GetNet(pcbFill), pcbFill.ToPolygonData());
            }

            foreach (IPCB_Polygon pcbPolygon in board.GetBoardObjects(electricalLayers, TObjectId.ePolyObject))
            {
                // Segment i runs from vertex i to the next vertex, straight or along its arc.
                var segments = pcbPolygon.GetSegments();
                var arcs = segments.Select((s, i) =>
                {
                    // The modulo wraps the last segment back to vertex 0; with four segments,
                    // segment 3 ends at vertex 0, closing the outline.
                    var next = segments[(i + 1) % segments.Length];
                    var start = new Point(s.Vx, s.Vy);
                    var end = new Point(next.Vx, next.Vy);
                    return s.Kind == TPolySegmentType.ePolySegmentArc
                        ? AnsysHelper.GetArcData(start, end, new Point(s.Cx, s.Cy), s.GetRotationDirection())
                        : AnsysHelper.GetArcData(start, end);
                }).ToList();
                // True closes the polygon data.
                Polygon.Create(layout, PcbHelper.GetPrimitiveLayerName(board, pcbPolygon), GetNet(pcbPolygon), PolygonData.CreateFromArcs(arcs, true));
            }

            foreach (IPCB_Region pcbRegion in board.GetBoardObjects(electricalLayers, TObjectId.eRegionObject))
            {
                // The main contour is the outline, and each hole is cut from it as a void.
                var polygon = Polygon.Create(layout, PcbHelper.GetPrimitiveLayerName(board, pcbRegion), GetNet(pcbRegion), pcbRegion.GetMainContour().ToPolygonData());
                for (int i = 0; i < pcbRegion.GetState_HoleCount(); i++)
                {
                    polygon.AddVoid(pcbRegion.GetState_Holes(i).ToPolygonData());
                }
            }
        }

        private PadstackDef GetPadstackDef(PadstackDefData defData, string name)
        {
            var hash = defData.CalculateHashCode();
            // The first definition made for a hash is reused afterwards, and keeps the name given
            // on that first call.
            if (!padstackDefs.TryGetValue(hash, out var def))
            {
                padstackDefs[hash] = def = AnsysHelper.AddPadStackDefinition(database, defData, name);
            }
            return def;
        }

        /// <summary>
        /// The pad's instance, created once; a single-layer pad on the bottom is defined on the top
        /// layer and mapped to the bottom.
        /// </summary>
        private PadstackInstance AddPad(IPCB_Pad pcbPad, IPCB_ContourMaker contourMaker, string netName)
        {
            if (!padInstances.TryGetValue(pcbPad, out var instance))
            {
                var def = GetPadstackDef(AnsysHelper.CreatePadStackDefData(board, contourMaker, pcbPad, false), "Pad");
                // Null for a pad outside any component.
                var designator = pcbPad.GetState_Component()?.GetState_Name().GetState_Text();
                padInstances[pcbPad] = instance = PadstackInstance.Create(layout, GetNet(netName),
                    designator == null ? pcbPad.GetState_Name() : designator + "-" + pcbPad.GetState_Name(), def,
                    AnsysHelper.ToPointData(pcbPad.GetState_XLocation(), pcbPad.GetState_YLocation()), MathUtils.ToRad(pcbPad.GetState_Rotation()),
                    null, null, null, null);
                // The flag is true only for pads on the bottom layer, which are the ones to be
                // mapped there.
                AnsysHelper.SetLayerMapping(layout, instance, pcbPad.GetState_Layer() == TV6_Layer.eBottomLayer);
            }
            return instance;
        }

        /// <summary>
        /// Each component with its place, value and pads; a pad without a net that touches a pad
        /// of the same component takes that pad's net.
        /// </summary>
        private void AddComponents(IPCB_ContourMaker contourMaker, IPCB_ContourUtilities contourUtilities)
        {
            foreach (IPCB_Component pcbComponent in board.GetBoardObjects(LayerSet.AllLayers(), TObjectId.eComponentObject))
            {
                var pcbPads = pcbComponent.GetGroupObjects(TObjectId.ePadObject).Cast<IPCB_Pad>().ToList();
                // Each pad starts with its own net name, or null when it has none.
                var padNets = pcbPads.ToDictionary(p => p, p => p.GetState_Net()?.GetState_Name());
                foreach (var couple in PcbHelper.GetPhysicallyConnectedPads(pcbPads, contourMaker, contourUtilities))
                {
                    // Each touching pair fills a missing net from the other pad, and a pad that
                    // already has a net keeps it; for pad 1 on GND touching unnetted pad 2, pad 2
                    // gets GND. Longer chains are filled only as far as the pair order reaches.
                    padNets[couple.Item1] = padNets[couple.Item1] ?? padNets[couple.Item2];
                    padNets[couple.Item2] = padNets[couple.Item2] ?? padNets[couple.Item1];
                }

                var group = ComponentGroup.Create(layout, pcbComponent.GetState_Name().GetState_Text(), pcbComponent.GetState_Pattern());
                // The placement layer is found by name in the collection that AddLayers set on the
                // layout.
                group.SetPlacementLayer(Layer.FindByName(layout.GetLayerCollection(), PcbHelper.GetPrimitiveLayerName(board, pcbComponent)));
                group.SetLocation(AnsysHelper.ToPointData(pcbComponent.GetState_XLocation(), pcbComponent.GetState_YLocation()), pcbComponent.GetState_Rotation().ToRad());
                group.SetValue(pcbComponent.GetParameter().FindByName("Value"));
                foreach (var pcbPad in pcbPads)
                {
                    // AddPad returns the cached instance if the pad was already created.
                    group.AddMember(AddPad(pcbPad, contourMaker, padNets[pcbPad]));
                }
            }
        }
    }
}
