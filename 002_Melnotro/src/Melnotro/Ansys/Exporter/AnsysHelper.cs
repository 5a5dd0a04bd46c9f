/*
 * Converts board objects read through the PCB API into Ansys EDB geometry, layer, material and
 * padstack data. Every absolute position passes through ToMilStrX and ToMilStrY, which subtract
 * the shared static OriginX and OriginY before formatting a "mil" string, so the origin must be
 * set before any point, polygon or arc is converted. Sizes, offsets and pad-local contour points
 * go through ToMilStr and are never shifted. Layers are classified through V7 layer checks to pick
 * an EDB layer type, a material name and a default colour. Padstack definition data is built per
 * electrical layer from a via or a pad, can be folded into a hash, and is stored under a name made
 * unique in the database.
 */
using Ansys.Ansoft.Edb.Cell;
using Ansys.Ansoft.Edb.Cell.Primitive;
using Ansys.Ansoft.Edb.Definition;
using Ansys.Ansoft.Edb.Geometry;
using Ansys.Ansoft.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace Melnotro.Ansys.Exporter
{
    internal static class AnsysHelper
    {
        #region Properties

        /// <summary>
        /// Shared offset subtracted from every X coordinate in ToMilStrX. Being static, it applies
        /// to all conversions until it is changed.
        /// </summary>
        public static double OriginX { get; set; }
        /// <summary>
        /// Shared offset subtracted from every Y coordinate in ToMilStrY; set it together with
        /// OriginX before converting positions.
        /// </summary>
        public static double OriginY { get; set; }

        #endregion

        #region Methods.General

        /// <summary>
        /// Formats a length with no origin shift, for sizes, diameters and offsets. The "G" format
        /// with the invariant culture always writes a dot as the decimal separator whatever the
        /// machine locale, so a converted 12.5 becomes "12.5mil".
        /// </summary>
        public static string ToMilStr(double v)
        {
            return PcbHelper.ToMil(v).ToString("G", CultureInfo.InvariantCulture) + "mil";
        }

        /// <summary>
        /// Formats an absolute X after moving it into the origin's frame: with OriginX = 400 and v
        /// = 1000, the value 600 is converted and suffixed with "mil".
        /// </summary>
        public static string ToMilStrX(double v)
        {
            return PcbHelper.ToMil(v - OriginX).ToString("G", CultureInfo.InvariantCulture) + "mil";
        }
        public static string ToMilStrY(double v)
        {
            return PcbHelper.ToMil(v - OriginY).ToString("G", CultureInfo.InvariantCulture) + "mil";
        }

        /// <summary>
        /// Maps the PcbHelper.IsClockWiseArc test to the EDB direction: a clockwise segment gives
        /// CW, anything else gives CCW.
        /// </summary>
        public static RotationDirection GetRotationDirection(this PCB.PolySegment segment)
        {
            if (!PcbHelper.IsClockWiseArc(segment))
            {
                return RotationDirection.CCW;
            }
            else
            {
                return RotationDirection.CW;
            }
        }

        private static PointData ToPointData(Point p)
        {
            return ToPointData(p.X, p.Y);
        }

        /// <summary>
        /// Both coordinates are treated as absolute positions and shifted by the origin, so
        /// pad-local points must not be passed here.
        /// </summary>
        internal static PointData ToPointData(double x, double y)
        {
            return new PointData(
                ToMilStrX(x),
                ToMilStrY(y));
        }

        /// <summary>
        /// Reads the contour vertices by index, in order, and shifts each one by the origin. A
        /// contour with zero points gives an empty point list.
        /// </summary>
        public static PolygonData ToPolygonData(this PCB.IPCB_Contour pcbContour)
        {
            var cnt = pcbContour.GetState_Count();
            var points = new List<PointData>(cnt);

            for (int i = 0; i < cnt; i++)
            {
                points.Add(ToPointData(
                    pcbContour.GetState_PointX(i),
                    pcbContour.GetState_PointY(i)));
            }

            return new PolygonData(points, true);
        }

        /// <summary>
        /// Builds the four corners of a Length by Width rectangle centred on the fill location and
        /// rotates each about that location by the fill rotation, converted with ToRad. The corners
        /// go in order (-L/2,-W/2), (-L/2,+W/2), (+L/2,+W/2), (+L/2,-W/2); at location (0,0) with
        /// length 10, width 4 and no rotation that is (-5,-2), (-5,2), (5,2), (5,-2), each then
        /// shifted by the origin.
        /// </summary>
        public static PolygonData ToPolygonData(this PCB.IPCB_Fill pcbFill)
        {
            var points = new List<PointData>(4);

            var angle = pcbFill.GetState_Rotation().ToRad();

            var x = pcbFill.GetState_LocationX();
            var y = pcbFill.GetState_LocationY();
            var lh = pcbFill.GetState_Length() / 2;
            var wh = pcbFill.GetState_Width() / 2;

            points.Add(ToPointData(MathUtils.RotateAroundPoint(x, y, x - lh, y - wh, angle)));
            points.Add(ToPointData(MathUtils.RotateAroundPoint(x, y, x - lh, y + wh, angle)));
            points.Add(ToPointData(MathUtils.RotateAroundPoint(x, y, x + lh, y + wh, angle)));
            points.Add(ToPointData(MathUtils.RotateAroundPoint(x, y, x + lh, y - wh, angle)));

            return new PolygonData(points, true);
        }

        /// <summary>
        /// Arc data from start and end only, with no centre or direction; both points are shifted
        /// by the origin.
        /// </summary>
        public static ArcData GetArcData(Point startPoint, Point endPoint)
        {
            return new ArcData(
                ToPointData(startPoint.X, startPoint.Y),
                ToPointData(endPoint.X, endPoint.Y));
        }

        /// <summary>
        /// Start, end and centre are all absolute positions and are shifted by the origin before
        /// the arc data is built.
        /// </summary>
        public static ArcData GetArcData(Point startPoint, Point endPoint, Point center, RotationDirection direction)
        {
            return new ArcData(
                ToPointData(startPoint.X, startPoint.Y),
                ToPointData(endPoint.X, endPoint.Y),
                direction,
                ToPointData(center.X, center.Y));
        }

        /// <summary>
        /// Always produces a counter-clockwise arc around the board centre, with start and end
        /// points taken directly from the arc.
        /// </summary>
        public static ArcData ToArcData(this PCB.IPCB_Arc pcbArc)
        {
            var radius = pcbArc.GetState_Radius();
            var startAngle = pcbArc.GetState_StartAngle();
            var endAngle = pcbArc.GetState_EndAngle();
            var center = new Point(pcbArc.GetState_CenterX(), pcbArc.GetState_CenterY());
            var startPoint = new Point(pcbArc.GetState_StartX(), pcbArc.GetState_StartY());
            var endPoint = new Point(pcbArc.GetState_EndX(), pcbArc.GetState_EndY());
            // A full circle reports equal start and end points, which would give a zero-length
            // arc.
            if (startPoint == endPoint)
            {
                // Moves the start angle by 0.001 and places a new start point on the circle at
                // that angle: a vector of length radius is rotated by the angle in radians and
                // added to the centre. Start and end now differ while the arc still covers almost
                // the whole circle.
                startAngle += 0.001;
                startPoint = MathUtils.Rotate(new Vector(radius, 0), startAngle.ToRad()) + center;
            }

            return GetArcData(startPoint, endPoint, center, RotationDirection.CCW);
        }
        #endregion

        #region Methods.Layer

        /// <summary>
        /// The checks run in a fixed order and the first match wins, so a layer that passes more
        /// than one test is typed by the earliest. A layer that matches none of them becomes
        /// OtherLayer.
        /// </summary>
        public static LayerType GetLayerType(PCB.IPCB_LayerObject pcbLayer)
        {
            var v7 = new PCB.V7_Layer(PCB.IPCB_LayerObjectHelper.V7_LayerID(pcbLayer));
            if (v7.IsDielectricLayer())
            {
                return LayerType.DielectricLayer;
            }

            if (v7.IsElectricalLayer())
            {
                return LayerType.SignalLayer;
            }

            if (v7.IsOverlayLayer())
            {
                return LayerType.SilkScreenLayer;
            }

            if (v7.IsSolderMaskLayer())
            {
                return LayerType.SolderResistLayer;
            }

            if (v7.IsPasteMaskLayer())
            {
                return LayerType.PasteLayer;
            }

            return LayerType.OtherLayer;
        }

        /// <summary>
        /// Picks a material name by layer kind, checked in the order paste mask, solder mask,
        /// dielectric, electrical; the first match wins and any other layer gets "Default".
        /// CreatePadStackDefData uses this name as the padstack material.
        /// </summary>
        public static string GetLayerMaterialName(PCB.IPCB_LayerObject pcbLayer)
        {
            string result = null;
            var v7 = new PCB.V7_Layer(PCB.IPCB_LayerObjectHelper.V7_LayerID(pcbLayer));
            if (v7.IsPasteMaskLayer())
            {
                result = "solder";
            }
            else if (v7.IsSolderMaskLayer())
            {
                result = "SolderMask";
            }
            else if (v7.IsDielectricLayer())
            {
                result = "FR4_epoxy";
            }
            else if (v7.IsElectricalLayer())
            {
                result = "copper";
            }
            else
            {
                result = "Default";
            }

            return result;
        }

        /// <summary>
        /// Chooses a colour by V6 layer ID. Both solder layers share green, and any layer not
        /// listed returns null so the caller can keep its own colour.
        /// </summary>
        public static Color? GetLayerDefaultColor(PCB.IPCB_LayerObject pcbLayer)
        {
            switch (PCB.IPCB_LayerObjectHelper.V6_LayerID(pcbLayer))
            {
                case PCB.TV6_Layer.eTopLayer:
                    return Color.Red;
                case PCB.TV6_Layer.eBottomLayer:
                    return Color.Blue;
                case PCB.TV6_Layer.eTopOverlay:
                    return Color.Yellow;
                case PCB.TV6_Layer.eBottomOverlay:
                    return Color.Brown;
                case PCB.TV6_Layer.eTopSolder:
                    return Color.Green;
                case PCB.TV6_Layer.eBottomSolder:
                    return Color.Green;
                case PCB.TV6_Layer.eMechanical1:
                    return Color.Fuchsia;
                case PCB.TV6_Layer.eMechanical2:
                    return Color.Maroon;
            }

            return null;
        }

        /// <summary>
        /// Maps each layer of the padstack definition onto a layout layer with the same name and
        /// skips definition layers that the layout lacks. Without mirroring, the layout layer maps
        /// directly. With mirroring, the layer's position among the layout's signal layers is
        /// looked up in the reversed list: for signal IDs [1,2,3,4], a pad on ID 1 (position 0)
        /// maps to ID 4. Mirror mode needs every matched layer to be a signal layer. The layer
        /// range runs from the first to the last collected layer, so at least one name must match,
        /// or First throws on the empty list.
        /// </summary>
        public static void SetLayerMapping(Layout layout, PadstackInstance padInst, bool mirror)
        {
            var layerMap = new LayerMap(UniqueDirection.ForwardUnique);
            var layerIndices = padInst.GetPadstackDef().GetData().GetLayerIds();
            var layerNames = padInst.GetPadstackDef().GetData().GetLayerNames();
            var layerCollection = layout.GetLayerCollection();
            var srcLayers = layerCollection.Layers(LayerTypeSet.SignalLayerSet);
            var srcLayerIndices = srcLayers.Select(l => l.GetLayerId());
            // A lazy reversed sequence of the same signal layer IDs. ElementAt on it at the same
            // position gives the layer at the mirrored position.
            var srcLayerIndicesRev = srcLayerIndices.Reverse();
            var newPadLayers = new List<ILayerReadOnly>();
            for (int i = 0; i < layerIndices.Count(); i++)
            {
                var ownerLayer = global::Ansys.Ansoft.Edb.Cell.Layer.FindByName(layerCollection, layerNames[i]);
                if (ownerLayer.IsNull()) { continue; }
                var layerIndex = ownerLayer.GetLayerId();

                if (!mirror)
                {
                    layerMap.SetMapping(layerIndex, layerIndices[i]);
                    newPadLayers.Add(ownerLayer);
                }
                else
                {
                    var currLayerIndex = srcLayerIndices.ToList().IndexOf(layerIndex);
                    var layerIndexRev = srcLayerIndicesRev.ElementAt(currLayerIndex);

                    layerMap.SetMapping(layerIndexRev, layerIndices[i]);
                    newPadLayers.Add(srcLayers.Where(l => l.GetLayerId() == layerIndexRev).First());
                }
            }

            // The map and range are applied only after every definition layer has been visited, so
            // the range reflects the order in which layers were added.
            padInst.SetLayerMap(layerMap);
            padInst.SetLayerRange(newPadLayers.First(), newPadLayers.Last());
        }

        /// <summary>
        /// Creates a material under the given name. Only a layer that passes both the V7 dielectric
        /// check and is an IPCB_DielectricLayer gets its permittivity, taken from the layer's
        /// dielectric constant. Only a layer that is both electrical and an IPCB_ElectricalLayer
        /// gets the fixed conductivity. Every other layer gets a material with no properties set.
        /// </summary>
        public static MaterialDef CreateLayerMaterial(global::Ansys.Ansoft.Edb.Database database, PCB.IPCB_LayerObject pcbLayer, string materialName)
        {
            var ansysMaterial = MaterialDef.Create(database, materialName);
            var v7 = new PCB.V7_Layer(PCB.IPCB_LayerObjectHelper.V7_LayerID(pcbLayer));
            if (v7.IsDielectricLayer() && pcbLayer is PCB.IPCB_DielectricLayer)
            {
                var pcbDielectricLayer = (pcbLayer as PCB.IPCB_DielectricLayer);
                ansysMaterial.SetProperty(MaterialPropertyId.Permittivity, pcbDielectricLayer.GetState_DielectricConstant());
            }
            else if (v7.IsElectricalLayer() && pcbLayer is PCB.IPCB_ElectricalLayer)
            {
                ansysMaterial.SetProperty(MaterialPropertyId.Conductivity, 5.800000e+007);
            }

            return ansysMaterial;
        }
        #endregion

        #region Methods.Padstack

        /// <summary>
        /// Folds item hashes in sequence order as (13 * hash) XOR itemHash. The result depends on
        /// order, an empty sequence gives 0, and the multiply wraps on overflow in the default
        /// unchecked context. Items with hashes [1, 2] give 1, then 13 XOR 2 = 15.
        /// </summary>
        private static int CalculateHashCode<T>(this IEnumerable<T> list)
        {
            int hash = 0;
            foreach (T item in list)
            {
                hash = 13 * hash ^ item.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Folds the material, the hole settings and every regular and polygonal pad entry into one
        /// integer. Each stage multiplies the running hash by a different prime before XOR-ing in
        /// its fields. Equal data gives equal hashes, but different data can still collide. How
        /// well definitions are told apart depends on the GetHashCode of the EDB values folded in.
        /// </summary>
        public static int CalculateHashCode(this PadstackDefData defData)
        {
            int hash = defData.GetMaterial().GetHashCode();
            defData.GetHoleParameters(out var holeGeometryType, out var holeParams, out var holePlatingThickness, out var holeOffsetX, out var holeOffsetY);
            hash = 17 * hash ^
                holeGeometryType.GetHashCode() ^
                holeParams.CalculateHashCode() ^
                holePlatingThickness.GetHashCode() ^
                holeOffsetX.GetHashCode() ^
                holeOffsetY.GetHashCode();

            foreach (var layerName in defData.GetLayerNames())
            {
                // Tries the three pad types numbered 0 through 2 on each layer. The number itself
                // is also XOR-ed in, so identical geometry under different pad types changes the
                // hash differently.
                for (int i = 0; i <= 2; i++)
                {
                    // Only entries that GetPadParameters reports as present are mixed in; absent
                    // pad types leave the hash unchanged.
                    if (defData.GetPadParameters(layerName, (PadType)i, out var padGeometryType, out var padParams, out var offsetX, out var offsetY, out var rotation))
                    {
                        hash = 23 * hash ^
                            layerName.GetHashCode() ^
                            i ^
                            padGeometryType.GetHashCode() ^
                            padParams.CalculateHashCode() ^
                            offsetX.GetHashCode() ^
                            offsetY.GetHashCode() ^
                            rotation.GetHashCode();
                    }

                    // Polygonal pads are folded separately with their own prime, using the point
                    // list's order-sensitive hash.
                    if (defData.GetPolygonalPadParameters(layerName, (PadType)i, out var polygonData, out var xOffset, out var yOffset, out var rot))
                    {
                        hash = 31 * hash ^
                            layerName.GetHashCode() ^
                            i ^
                            polygonData.Points.CalculateHashCode() ^
                            xOffset.GetHashCode() ^
                            yOffset.GetHashCode() ^
                            rot.GetHashCode();
                    }
                }
            }

            return hash;
        }

        /// <summary>
        /// Finds a free name by trying the requested name, then "name-1", "name-2" and so on until
        /// FindByName returns a null object. If "VIA" and "VIA-1" exist, the definition is created
        /// as "VIA-2". The data is attached after creation.
        /// </summary>
        public static PadstackDef AddPadStackDefinition(global::Ansys.Ansoft.Edb.Database database, PadstackDefData defData, string definitionName)
        {
            var cnt = 0;
            var avName = definitionName;
            while (!PadstackDef.FindByName(database, avName).IsNull())
            {
                avName = string.Format("{0}-{1}", definitionName, (cnt += 1));
            }

            var pad = PadstackDef.Create(database, avName);
            pad.SetData(defData);
            return pad;
        }

        /// <summary>
        /// Builds via definition data with a round hole sized from the via hole, no offsets, 20
        /// percent plating, and a range from the upper to the lower pad. The material comes from
        /// the via's start layer. Each electrical layer then gets one pad entry sized from the via
        /// on that layer.
        /// </summary>
        public static PadstackDefData CreatePadStackDefData(PCB.IPCB_Board pcbBoard, PCB.IPCB_Via pcbVia, bool internalPlanesPouring)
        {
            var padStackDefData = PadstackDefData.Create();

            padStackDefData.SetMaterial(GetLayerMaterialName(
                PCB.IPCB_ViaHelper.GetState_StartLayer(pcbVia)));

            padStackDefData.SetHoleParameters(
                PadGeometryType.Circle,
                new List<Value>() { ToMilStr(pcbVia.GetState_HoleSize()) },
                0,
                0,
                0);
            padStackDefData.SetHolePlatingPercentage(20);
            padStackDefData.SetHoleRange(PadstackHoleRange.UpperPadToLowerPad);

            var layerIterator = pcbBoard.GetState_LayerStack().Iterator();
            PCB.IPCB_LayerIteratorHelper.AddFilter_ElectricalLayers(layerIterator);
            layerIterator.SetBeforeFirst();
            // The iterator is filtered to electrical layers and reset before the first element, so
            // each electrical layer of the stack is visited once, top to bottom as the stack
            // orders them.
            while (layerIterator.Next())
            {
                var objectOnLayer = PCB.IPCB_LayerObjectIteratorHelper.LayerObject(layerIterator);
                var viaOnLayerSize = pcbVia.GetState_SizeOnLayer(
                    PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer));
                // A zero size means the via has no pad on this layer, so no entry is written for
                // it.
                if (viaOnLayerSize == 0)
                {
                    continue;
                }

                List<Value> padParams = new List<Value>() { ToMilStr(viaOnLayerSize) };
                var pt = PadType.RegularPad;
                var pgt = PadGeometryType.Circle;
                // On an internal plane, a connected via with relief style becomes a thermal
                // Round45 pad. A connected via with another style keeps the regular circle. When
                // pouring is enabled or the via is not connected, the layer gets an anti-pad of
                // the via size.
                if (objectOnLayer.IsInternalPlaneLayer())
                {
                    if (!internalPlanesPouring &&
                        pcbVia.GetState_IsConnectedToPlane(
                            PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer).ID))
                    {
                        var planeConnStyle = PCB.IPCB_ViaHelper.PlaneConnectionStyleForLayer(
                                pcbVia, PCB.IPCB_LayerObjectHelper.V6_LayerID(objectOnLayer));
                        if (planeConnStyle == PCB.TPlaneConnectionStyle.eReliefConnectToPlane)
                        {
                            pt = PadType.ThermalPad;
                            pgt = PadGeometryType.Round45;
                            var reliefAir = pcbVia.GetState_ReliefAirGap();
                            var reliefWidth = pcbVia.GetState_ReliefConductorWidth();
                            // Thermal parameters follow the pad diameter already in the list, in
                            // the order conductor width, then air gap.
                            padParams.Add(ToMilStr(reliefWidth));
                            padParams.Add(ToMilStr(reliefAir));
                        }
                    }
                    else
                    {
                        pt = PadType.AntiPad;
                    }
                }

                padStackDefData.SetPadParameters(
                    objectOnLayer.GetState_LayerName(),
                    pt,
                    pgt,
                    padParams,
                    0,
                    0,
                    0);
            }

            return padStackDefData;
        }

        /// <summary>
        /// Builds pad definition data. A multi-layer pad takes its material from the top layer and
        /// writes entries under each electrical layer's own name. Any other pad writes every entry
        /// under the top layer's name. Holes, shapes, offsets and plane connections are read per
        /// layer from the pad.
        /// </summary>
        public static PadstackDefData CreatePadStackDefData(PCB.IPCB_Board pcbBoard, PCB.IPCB_ContourMaker contourMaker, PCB.IPCB_Pad pcbPad, bool internalPlanesPouring)
        {
            var padStackDefData = PadstackDefData.Create();

            var layerId = pcbPad.GetState_Layer();
            bool isMulti = (layerId == PCB.TV6_Layer.eMultiLayer);
            if (isMulti) { layerId = PCB.TV6_Layer.eTopLayer; }
            PCB.IPCB_LayerObject padLayer = PCB.IPCB_LayerStackHelper.LayerObject(pcbBoard.GetState_LayerStack(), layerId);
            padStackDefData.SetMaterial(GetLayerMaterialName(padLayer));

            var topLayerName = PCB.IPCB_LayerStackHelper.LayerObject(pcbBoard.GetState_LayerStack(), PCB.TV6_Layer.eTopLayer).GetState_LayerName();

            var holeSizeX = pcbPad.GetState_HoleSize();
            var holeSizeY = pcbPad.GetState_HoleWidth();
            // A zero hole width means a symmetric hole, so the hole size is used for both
            // dimensions.
            if (holeSizeY == 0)
            {
                holeSizeY = holeSizeX;
            }

            var holeRotationAngle = pcbPad.GetState_HoleRotation();
            // The hole is defined only when both dimensions are positive and only for round,
            // square or slot holes; any other case leaves the definition with no hole parameters.
            if (holeSizeY > 0 && holeSizeX > 0)
            {
                switch (pcbPad.GetState_HoleType())
                {
                    case PCB.TExtendedHoleType.eRoundHole:
                        padStackDefData.SetHoleParameters(
                            PadGeometryType.Circle,
                            new List<Value>() { ToMilStr(holeSizeX) },
                            0,
                            0,
                            0);
                        break;
                    case PCB.TExtendedHoleType.eSquareHole:
                    case PCB.TExtendedHoleType.eSlotHole:
                        // Rectangular holes list the width (Y) before the size (X) and carry the
                        // hole rotation converted to radians.
                        padStackDefData.SetHoleParameters(
                            PadGeometryType.Rectangle,
                            new List<Value>()
                                {
                                ToMilStr(holeSizeY),
                                ToMilStr(holeSizeX)
                                },
                            0,
                            0,
                            holeRotationAngle.ToRad());
                        break;
                }
            }            

            padStackDefData.SetHoleRange(PadstackHoleRange.UpperPadToLowerPad);

            var layerIterator = pcbBoard.GetState_LayerStack().Iterator();
            PCB.IPCB_LayerIteratorHelper.AddFilter_ElectricalLayers(layerIterator);
            layerIterator.SetBeforeFirst();
            while (layerIterator.Next())
            {
                var objectOnLayer = PCB.IPCB_LayerObjectIteratorHelper.LayerObject(layerIterator);
                var padSizeOnLayerX = pcbPad.GetState_XSizeOnLayer(
                        PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer));
                var padSizeOnLayerY = pcbPad.GetState_YSizeOnLayer(
                        PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer));
                // The corner radius is the pad's corner percentage on this layer applied to the
                // smaller side, rounded to an integer: 50 percent of sides 60 and 40 gives 50 * 40
                // * 0.01 = 20. It is only used for rounded, oval pads.
                var padCornerRadius = (int)Math.Round(((pcbPad as PCB.IPCB_Pad2).GetState_CRPercentageOnLayer(PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer)) * Math.Min(padSizeOnLayerX, padSizeOnLayerY) * 0.01));

                // A zero size in either direction means the pad has no copper on this layer, so
                // the layer is skipped.
                if (padSizeOnLayerX == 0 || padSizeOnLayerY == 0)
                {
                    continue;
                }

                var padShape = pcbPad.GetState_ShapeOnLayer(PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer));

                // A rounded pad with equal sizes becomes a circular pad.
                if (padShape == PCB.TShape.eRounded && padSizeOnLayerX == padSizeOnLayerY)
                {
                    padShape = PCB.TShape.eCircleShape;
                }

                var layerName = isMulti ? objectOnLayer.GetState_LayerName() : topLayerName;
                // Layers where the pad has no shape produce no entry.
                if (padShape != PCB.TShape.eNoShape)
                {
                    var padXOffset = pcbPad.GetState_XPadOffsetOnLayer(PCB.IPCB_LayerObjectHelper.V6_LayerID(objectOnLayer));
                    var padYOffset = pcbPad.GetState_YPadOffsetOnLayer(PCB.IPCB_LayerObjectHelper.V6_LayerID(objectOnLayer));

                    var padType = PadType.RegularPad;
                    var padGeometryType = PadGeometryType.NoGeometry;
                    var padParameters = new List<Value>();
                    PolygonData pcbPolygon = null;

                    switch (padShape)
                    {
                        case PCB.TShape.eCircleShape:
                            padGeometryType = PadGeometryType.Circle;
                            padParameters.Add(ToMilStr(padSizeOnLayerX));
                            break;
                        case PCB.TShape.eRounded:
                            padGeometryType = PadGeometryType.Oval;
                            padParameters.Add(ToMilStr(padSizeOnLayerX));
                            padParameters.Add(ToMilStr(padSizeOnLayerY));
                            padParameters.Add(ToMilStr(padCornerRadius));
                            break;
                        case PCB.TShape.eRectangular:
                            padGeometryType = PadGeometryType.Rectangle;
                            padParameters.Add(ToMilStr(padSizeOnLayerX));
                            padParameters.Add(ToMilStr(padSizeOnLayerY));
                            break;
                        // Any other shape is exported as a polygon. A copy of the pad is moved to
                        // (0,0) with no rotation so that its first contour comes out in pad-local
                        // coordinates. These points are formatted with ToMilStr and so are not
                        // shifted by the board origin.
                        default:
                            List<PointData> pointList = new List<PointData>();
                            padGeometryType = PadGeometryType.Polygon;
                            var replicatedPadForContour = PCB.IPCB_PrimitiveHelper.Replicate(pcbPad) as PCB.IPCB_Pad;
                            replicatedPadForContour.SetState_XLocation(0);
                            replicatedPadForContour.SetState_YLocation(0);
                            replicatedPadForContour.SetState_Rotation(0);
                            var pcbContour = PCB.IPCB_ContourMakerHelper.MakeContour(contourMaker, replicatedPadForContour, 0, PCB.IPCB_LayerObjectHelper.V6_LayerID(objectOnLayer)).GetState_Contour(0);

                            for (int i = 0; i < pcbContour.GetState_Count(); i++)
                            {
                                var px = pcbContour.GetState_PointX(i);
                                var py = pcbContour.GetState_PointY(i);
                                pointList.Add(new PointData(ToMilStr(px), ToMilStr(py)));
                            }

                            pcbPolygon = new PolygonData(pointList, true);
                            break;
                    }

                    // On an internal plane, a connected pad with relief style becomes a thermal
                    // Round45 pad whose parameters replace the shape ones. A connected pad with
                    // another style keeps its shape. When pouring is enabled or the pad is not
                    // connected, the same shape is written as an anti-pad.
                    if (IsInternalPlaneLayer(objectOnLayer))
                    {
                        if (!internalPlanesPouring && pcbPad.GetState_IsConnectedToPlane(PCB.IPCB_LayerObjectHelper.V7_LayerID(objectOnLayer).ID))
                        {
                            var connStyle = PCB.IPCB_PadHelper.PlaneConnectionStyleForLayer(pcbPad, PCB.IPCB_LayerObjectHelper.V6_LayerID(objectOnLayer));
                            if (connStyle == PCB.TPlaneConnectionStyle.eReliefConnectToPlane)
                            {
                                padType = PadType.ThermalPad;
                                padGeometryType = PadGeometryType.Round45;
                                var reliefAir = pcbPad.GetState_ReliefAirGap();
                                var reliefWidth = pcbPad.GetState_ReliefConductorWidth();
                                padParameters.Clear();
                                padParameters.Add(ToMilStr(padSizeOnLayerX)); // Outer Diameter
                                padParameters.Add(ToMilStr(reliefWidth)); // Cond Width
                                padParameters.Add(ToMilStr(reliefAir)); // Isolation Gap
                            }
                        }
                        else
                        {
                            padType = PadType.AntiPad;
                        }
                    }

                    if (padGeometryType != PadGeometryType.NoGeometry)
                    {
                        // Polygon shapes are stored through the polygonal call with zero offsets.
                        // All other shapes, including thermal pads that started as polygons, use
                        // the parameter list with the pad's X and Y offsets on this layer.
                        if (padGeometryType == PadGeometryType.Polygon)
                        {
                            padStackDefData.SetPolygonalPadParameters(
                                layerName,
                                padType,
                                pcbPolygon,
                                0,
                                0,
                                0);
                        }
                        else
                        {
                            padStackDefData.SetPadParameters(
                                layerName,
                                padType,
                                padGeometryType,
                                padParameters,
                                ToMilStr(padXOffset),
                                ToMilStr(padYOffset),
                                0);
                        }
                    }
                }
            }

            return padStackDefData;
        }

        /// <summary>
        /// True when the layer's V7 ID falls among the internal planes; the overload below does the
        /// same test from a V7 layer value.
        /// </summary>
        public static bool IsInternalPlaneLayer(this PCB.IPCB_LayerObject pcbLayer)
        {
            return new PCB.V7_Layer(PCB.IPCB_LayerObjectHelper.V7_LayerID(pcbLayer)).InInternalPlanes();
        }

        public static bool IsInternalPlaneLayer(this PCB.V7_LayerBase layerV7)
        {
            return new PCB.V7_Layer(layerV7).InInternalPlanes();
        }
        #endregion
    }
}
