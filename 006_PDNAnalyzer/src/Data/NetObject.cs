/*
 * Wraps a PCB net with its name, a count of its pads, and whether any polygon or split plane on
 * any layer belongs to it. SetState_FromNet fills the state from the board: unique id, the
 * polygon/plane check, then the pad count. GetPinDescriptors relies on the net reference that the
 * polygon check stores, so it must come after SetState_FromNet. Each board or group iterator is
 * destroyed in a finally block, even on an early return.
 */
using PDNAnalyzer.Common;
using System.Collections.Generic; // C# 4.0 uses .NET V4
using System.Windows.Forms;

namespace PDNAnalyzer.Data
{
    public class NetObject
    {
        private string name;
        private int connections;
        private bool connectWithPolyAndPlanes;
        /// <summary>
        /// Assigned only inside IsNetConnectedToPolygonOrPlanes, and so stays null until
        /// SetState_FromNet has run.
        /// </summary>
        private PCB.IPCB_Net pcbNet;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Connections
        {
            get { return connections; }
            set { connections = value; }
        }

        public bool ConnectWithPolyAndPlanes
        {
            get { return connectWithPolyAndPlanes; }
            set { connectWithPolyAndPlanes = value; }
        }

        /// <summary>
        /// Connections stays 0 and UniqueID stays null until SetState_FromNet is called.
        /// </summary>
        public NetObject(string name)
        {
            this.name = name;
            this.connectWithPolyAndPlanes = false;
        }

        public string UniqueID { get; private set; }

        /// <summary>
        /// Scans every polygon and split plane on all layers and returns true at the first one
        /// whose net is this one. The == on the interface compares references, so the match needs
        /// the same net object.
        /// </summary>
        private bool IsNetConnectedToPolygonOrPlanes(PCB.IPCB_Net net)
        {
            this.pcbNet = net;

            PCB.IPCB_Board board = net.GetState_Board();

            PCB.IPCB_BoardIterator boardIterator = PCB.IPCB_BoardHelper.BoardIterator_Create(board);
            try
            {
                PCB.TObjectId[] objectTypes = new[] { PCB.TObjectId.ePolyObject, PCB.TObjectId.eSplitPlaneObject };
                boardIterator.AddFilter_ObjectSet(new PCB.TObjectSet(objectTypes));
                boardIterator.AddFilter_LayerSet(PCB.PCBConstant.V6AllLayersSet);
                boardIterator.AddFilter_Method(PCB.TIterationMethod.eProcessAll);

                for (PCB.IPCB_Primitive pcbObject = boardIterator.FirstPCBObject();
                pcbObject != null;
                pcbObject = boardIterator.NextPCBObject())
                {
                    if (pcbObject.GetState_Net() == net)
                        return true;
                }
            }
            finally
            {
                board.BoardIterator_Destroy(ref boardIterator);
            }

            return false;
        }

        /// <summary>
        /// Connections is reset before counting, so calling this again on the same object recounts
        /// the pads instead of adding to the old total.
        /// </summary>
        public void SetState_FromNet(PCB.IPCB_Net net)
        {
            UniqueID = net.GetState_UniqueId();
            this.connectWithPolyAndPlanes = IsNetConnectedToPolygonOrPlanes(net);
            this.connections = 0;

            PCB.IPCB_GroupIterator groupIterator = net.GroupIterator_Create();
            try
            {
                for (PCB.IPCB_Primitive primitive = groupIterator.FirstPCBObject();
                primitive != null;
                primitive = groupIterator.NextPCBObject())
                {
                    // Only pads count as connections; tracks, vias and other primitives in the
                    // net's group are passed over.
                    if (primitive.GetState_ObjectID() == PCB.TObjectId.ePadObject)
                    {
                        connections++;
                    }
                }
            }
            finally
            {
                net.GroupIterator_Destroy(ref groupIterator);
            }
        }

        /// <summary>
        /// Returns one descriptor string per pad, in the order the group iterator gives; it needs
        /// pcbNet, which SetState_FromNet sets.
        /// </summary>
        public List<string> GetPinDescriptors()
        {
            List<string> result = new List<string>();

            PCB.IPCB_GroupIterator groupIterator = pcbNet.GroupIterator_Create();
            try
            {
                for (PCB.IPCB_Primitive primitive = groupIterator.FirstPCBObject();
                primitive != null;
                primitive = groupIterator.NextPCBObject())
                {
                    PCB.TObjectId id = primitive.GetState_ObjectID();
                    if (id == PCB.TObjectId.ePadObject)
                    {
                        var pad = primitive as PCB.IPCB_Pad;
                        result.Add(pad.GetState_PinDescriptorString());
                    }
                }
            }
            finally
            {
                pcbNet.GroupIterator_Destroy(ref groupIterator);
            }

            return result;
        }
    }
}
