/*
 * Provides extension helpers over the PCB API for the exporter: unit scaling, arc direction, layer
 * lookup, lazy iteration of board and group objects, polygon segments, primitive parameters, and
 * detection of pads that touch. The iterators create their native iterator on first enumeration
 * and destroy it in a finally block, so callers must finish or dispose the enumeration to release
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCB;


namespace Melnotro.Ansys.Exporter
{
    static class PcbHelper
    {
        public static double ToMil(double v)
        {
            // Scales by 0.0001, e.g. 25000 becomes 2.5.
            return v * 0.0001;
        }

        /// <summary>
        /// Finds the points at Angle1 and Angle2 on the circle around (Cx,Cy) and returns true when
        /// the Angle1 point is farther from (Vx,Vy). For example, with centre (0,0), radius 10,
        /// angles 0 and 90, and V at (0,10), the squared distances are 200 and 0, so the result is
        /// true.
        /// </summary>
        public static bool IsClockWiseArc(this PolySegment segment)
        {
            double sin1 = Math.Sin(Math.PI / 180 * segment.Angle1);
            double cos1 = Math.Cos(Math.PI / 180 * segment.Angle1);
            double x1 = segment.Radius * cos1 + segment.Cx;
            double y1 = segment.Radius * sin1 + segment.Cy;

            double sin2 = Math.Sin(Math.PI / 180 * segment.Angle2);
            double cos2 = Math.Cos(Math.PI / 180 * segment.Angle2);
            double x2 = segment.Radius * cos2 + segment.Cx;
            double y2 = segment.Radius * sin2 + segment.Cy;

            return Math.Pow(x1 - segment.Vx, 2) + Math.Pow(y1 - segment.Vy, 2) >
                   Math.Pow(x2 - segment.Vx, 2) + Math.Pow(y2 - segment.Vy, 2);
        }

        public static string GetPrimitiveLayerName(IPCB_Board pcbBoard, IPCB_Primitive pcbPrim)
        {
            return pcbBoard.LayerName(IPCB_PrimitiveHelper.GetState_V7Layer(pcbPrim));
        }

        public static TV6_Layer GetPrimitiveV6Layer(IPCB_Primitive pcbPrim)
        {
            // Casts the V7 layer ID straight to the V6 enum.
            return (TV6_Layer)IPCB_PrimitiveHelper.GetState_V7Layer(pcbPrim).ID;
        }

        public static IEnumerable<IPCB_Primitive> GetBoardObjects(this IPCB_Board pcbBoard, IPCB_LayerSet layerSet, 
            params TObjectId[] objectIds)
        {
            // Because this is an iterator method, nothing here runs until enumeration starts. The
            // finally block runs when the loop ends or when a foreach breaks and disposes the
            // enumerator.
            IPCB_BoardIterator boardIterator = IPCB_BoardHelper.BoardIterator_Create(pcbBoard);
            try
            {
                boardIterator.AddFilter_IPCB_LayerSet(layerSet);
                IPCB_AbstractIteratorHelper.AddFilter_ObjectSet(boardIterator, new TObjectSet(objectIds));
                for (IPCB_Primitive primitive = IPCB_AbstractIteratorHelper.FirstPCBObject(boardIterator);
                    primitive != null;
                    primitive = IPCB_AbstractIteratorHelper.NextPCBObject(boardIterator))
                {
                    yield return primitive;
                }
            }
            finally
            {
                IPCB_BoardHelper.BoardIterator_Destroy(pcbBoard, ref boardIterator);
            }
        }
        
        public static IEnumerable<IPCB_Primitive> GetGroupObjects(this IPCB_Group pcbGroup,
            params TObjectId[] objectIds)
        {
            IPCB_GroupIterator groupIterator = IPCB_GroupHelper.GroupIterator_Create(pcbGroup);
            try
            {
                // No requested object kinds means all objects are iterated instead of none.
                if (objectIds.Count() == 0)
                {
                    groupIterator.SetState_FilterAll();
                }
                else
                {
                    IPCB_AbstractIteratorHelper.AddFilter_ObjectSet(groupIterator, new TObjectSet(objectIds));
                }
                for (IPCB_Primitive primitive = IPCB_AbstractIteratorHelper.FirstPCBObject(groupIterator);
                    primitive != null;
                    primitive = IPCB_AbstractIteratorHelper.NextPCBObject(groupIterator))
                {
                    yield return primitive;
                }
            }
            finally
            {
                IPCB_GroupHelper.GroupIterator_Destroy(pcbGroup, ref groupIterator);
            }
        }
        
        public static PolySegment[] GetSegments(this IPCB_Polygon pcbPolygon)
        {
            int pcbPointCount = pcbPolygon.GetState_PointCount();

            PolySegment[] result = new PolySegment[pcbPointCount];
            for (int pcbPointIndex = 0; pcbPointIndex < pcbPointCount; pcbPointIndex++)
            {
                // One segment is read per polygon point index, so the array length equals the
                // point count.
                result[pcbPointIndex] = IPCB_PolygonHelper.GetState_Segments(pcbPolygon, pcbPointIndex);
            }

            return result;
        }

        public static IEnumerable<IPCB_Parameter> GetParameter(this IPCB_Primitive pcbPrimitive)
        {
            // Primitives without parameter support yield an empty sequence.
            IPCB_PrimitiveParameters pcbPrimitiveParams = pcbPrimitive as IPCB_PrimitiveParameters;
            if (pcbPrimitiveParams == null)
                yield break;

            // Switching to the current variant before export makes the listed values those of the
            // active variant.
            pcbPrimitiveParams.SwitchToCurrentVariant();
            IPCB_ParameterList parameters = IPCB_PrimitiveParametersHelper.ExportToList(pcbPrimitiveParams);
            int count = parameters.GetCount();
            for (int n = 0; n < count; n++)
            {
                yield return IPCB_ParameterListHelper.GetByIndex(parameters, n);
            }
        }
        
        public static string FindByName(this IEnumerable<IPCB_Parameter> parameters, string name)
        {
            // Matches names ignoring case and takes the first hit. It returns an empty string when
            // nothing matches or the value is null.
            return parameters.FirstOrDefault(p => string.Equals(p.GetName(), name, StringComparison.OrdinalIgnoreCase)) ?.GetValue() ?? string.Empty;
        }

        /// <summary>
        /// Multi-layer pads are contoured on the top layer, so through pads are compared there.
        /// </summary>
        private static TV6_Layer GetPadLayer(IPCB_Pad pcbPad)
        {
            TV6_Layer v6 = IPCB_PrimitiveHelper.GetState_Layer(pcbPad);
            if (v6 == TV6_Layer.eV6_MultiLayer)
                return TV6_Layer.eV6_TopLayer;
            return v6;
        }

        public static List<Tuple<IPCB_Pad, IPCB_Pad>> GetPhysicallyConnectedPads(
            List<IPCB_Pad> inputPads, IPCB_ContourMaker contourMaker, IPCB_ContourUtilities pcbContourUtilities)
        {
            var padCouples = new List<Tuple<IPCB_Pad, IPCB_Pad>> ();
            IPCB_GeometricPolygon[] pcbGeometricPolygons = new IPCB_GeometricPolygon[inputPads.Count];
            for (int i = 0; i < pcbGeometricPolygons.Length; i++)
            {
                // Each pad gets a contour with zero expansion on its own layer, built once before
                // the pair checks.
                pcbGeometricPolygons[i] = IPCB_ContourMakerHelper.MakeContour(contourMaker, inputPads[i],
                    0, GetPadLayer(inputPads[i]));
            }
            for (int i = 0; i < pcbGeometricPolygons.Length; i++)
            {
                // Starting j at i+1 tests every unordered pair once, so 4 pads need 6 checks, and
                // each touching pair is listed once with the lower index first.
                for (int j = i + 1; j < pcbGeometricPolygons.Length; j++)
                {
                    if (pcbContourUtilities.GeometricPolygonsTouch(pcbGeometricPolygons[i], pcbGeometricPolygons[j]))
                    {
                        padCouples.Add(new Tuple<IPCB_Pad, IPCB_Pad>(inputPads[i], inputPads[j]));
                    }
                }
            }

            return padCouples;
        }
    }
}
