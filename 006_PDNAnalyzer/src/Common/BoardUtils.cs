/*
 * Board queries built on the PCB iterator API. FindComponents collects every object of one object
 * kind on all layers. FindViaOrPadByCoords searches a small square around a point for a via or pad
 * that reaches a given layer range, using CheckViaOrPadLayers, which calls IsLayersAcrossed for
 * vias. The layer-range checks need a dictionary from V7 layer ID to stack position, and a layer
 * missing from that dictionary makes the lookup throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCB;

namespace PDNAnalyzer.Common
{
    public static class BoardUtils
    {
        /// <summary>
        /// The list is typed as object, but each item is an IPCB_Primitive of the requested kind.
        /// The finally block destroys the iterator even if iteration throws. No matches give an
        /// empty list.
        /// </summary>
        public static List<object> FindComponents(IPCB_Board board, TObjectId objectId)
        {
            List<object> prims = new List<object>();
            IPCB_BoardIterator boardIterator = IPCB_BoardHelper.BoardIterator_Create(board);
            try
            {
                IPCB_AbstractIteratorHelper.AddFilter_ObjectSet(boardIterator, new TObjectSet(new TObjectId[] { objectId }));
                IPCB_AbstractIteratorHelper.AddFilter_LayerSet(boardIterator, PCBConstant.V6AllLayersSet);
                IPCB_BoardIteratorHelper.AddFilter_Method(boardIterator, TIterationMethod.eProcessAll);
                IPCB_Primitive primitive = IPCB_AbstractIteratorHelper.FirstPCBObject(boardIterator);
                while (primitive != null)
                {
                    prims.Add(primitive);
                    primitive = IPCB_AbstractIteratorHelper.NextPCBObject(boardIterator);
                }
            }
            finally
            {
                IPCB_BoardHelper.BoardIterator_Destroy(board, ref boardIterator);
            }
            return prims;
        }

        /// <summary>
        /// Maps each layer to its stack position, turns each pair into a [min, max] span, and
        /// reports whether the two spans overlap, with the ends included. Example: A at positions
        /// 1..3 and B at 3..5 share position 3, so the result is true. A at 1..2 and B at 4..5 fail
        /// the second test (4 &gt; 2), so the result is false. The start and stop of a pair may
        /// come in either order.
        /// </summary>
        public static bool IsLayersAcrossed(Dictionary<uint, int> v7layersIDStack,
            IPCB_LayerObject startLayerObjectA, IPCB_LayerObject stopLayerObjectA,
            IPCB_LayerObject startLayerObjectB, IPCB_LayerObject stopLayerObjectB)
        {
            var startIntA = v7layersIDStack[IPCB_LayerObjectHelper.V7_LayerID(startLayerObjectA).ID];
            var stopIntA = v7layersIDStack[IPCB_LayerObjectHelper.V7_LayerID(stopLayerObjectA).ID];
            var rMinA = Math.Min(startIntA, stopIntA);
            var rMaxA = Math.Max(startIntA, stopIntA);

            var startIntB = v7layersIDStack[IPCB_LayerObjectHelper.V7_LayerID(startLayerObjectB).ID];
            var stopIntB = v7layersIDStack[IPCB_LayerObjectHelper.V7_LayerID(stopLayerObjectB).ID];
            var rMinB = Math.Min(startIntB, stopIntB);
            var rMaxB = Math.Max(startIntB, stopIntB);

            if (rMinA > rMaxB) // A is lower than B
            {
                return false;
            }
            if (rMinB > rMaxA)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A multi-layer pad always matches. Any other pad matches only when its single layer
        /// equals the start or the stop layer, not a layer between them. A via matches when its
        /// start-to-stop span overlaps the given span. Null input or any other object kind gives
        /// false.
        /// </summary>
        public static bool CheckViaOrPadLayers(IPCB_Primitive viaOrPad,
            IPCB_LayerObject startLayer, IPCB_LayerObject stopLayer, Dictionary<uint, int> v7layersIDStack)
        {
            if (viaOrPad == null)
            {
                return false;
            }
            switch (IPCB_PrimitiveHelper.GetState_ObjectID(viaOrPad))
            {
                case TObjectId.ePadObject:
                    var pad = viaOrPad as IPCB_Pad;
                        var padLayer = IPCB_PrimitiveHelper.GetState_Layer(pad);
                        if (padLayer == TV6_Layer.eV6_MultiLayer)
                        {
                            return true;
                        }
                    if (IPCB_LayerObjectHelper.V6_LayerID(startLayer) == padLayer)
                    {
                        return true;
                    }
                    if (IPCB_LayerObjectHelper.V6_LayerID(stopLayer) == padLayer)
                    {
                        return true;
                    }
                    break;
                case TObjectId.eViaObject:
                    var objViaObject = viaOrPad as IPCB_Via;
                    var sLayer = IPCB_ViaHelper.GetState_StartLayer(objViaObject);
                    var eLayer = IPCB_ViaHelper.GetState_StopLayer(objViaObject);
                    return IsLayersAcrossed(v7layersIDStack, sLayer, eLayer, startLayer, stopLayer);
            }
            return false;
        }

        /// <summary>
        /// Filters to vias and pads within 2 units of the point on each axis; for example, (1000,
        /// 500) searches 998..1002 by 498..502. Returns the first object that passes the layer
        /// check, or null when none does.
        /// </summary>
        public static IPCB_Primitive FindViaOrPadByCoords(IPCB_Board board,
            int locationX, int locationY,
            IPCB_LayerObject startLayer, IPCB_LayerObject stopLayer,
            Dictionary<uint, int> v7layersIDStack)
        {
            var viaPadObjectSet = new TObjectSet(new TObjectId[] { TObjectId.eViaObject, TObjectId.ePadObject });

            IPCB_SpatialIterator boardIterator = IPCB_BoardHelper.SpatialIterator_Create(board);
            IPCB_AbstractIteratorHelper.AddFilter_ObjectSet(boardIterator, viaPadObjectSet);
            IPCB_AbstractIteratorHelper.AddFilter_LayerSet(boardIterator, PCBConstant.V6AllLayersSet);
            boardIterator.AddFilter_Area(locationX - 2, locationY - 2, locationX + 2, locationY + 2);

            var viaPad = IPCB_AbstractIteratorHelper.FirstPCBObject(boardIterator);
            while (viaPad != null)
            {
                if (CheckViaOrPadLayers(viaPad, startLayer, stopLayer, v7layersIDStack))
                {
                    break;
                }
                viaPad = IPCB_AbstractIteratorHelper.NextPCBObject(boardIterator);
            }

            IPCB_BoardHelper.SpatialIterator_Destroy(board, ref boardIterator);
            return viaPad;
        }
    }
}
