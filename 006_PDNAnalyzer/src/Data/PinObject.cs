namespace PDNAnalyzer.Data
{
    /// <summary>
    /// A pin may have no pad. Then UniqueID is "" and X and Y stay 0.
    /// </summary>
    public class PinObject
    {
        private string designator = null;
        private string descriptor = null;
        private string net = null;
        private ComponentObject component = null;
        private PCB.IPCB_Pad pcbPad = null;

        public string Designator
        {
            get { return designator; }
            set { designator = value; }
        }

        public string Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; }
        }

        public string Net
        {
            get { return net; }
            set { net = value; }
        }

        public ComponentObject Component
        {
            get { return component; }
            set { component = value; }
        }

        public PCB.IPCB_Pad PcbPad
        {
            get { return pcbPad; }
            set { pcbPad = value; }
        }

        public string UniqueID { get; private set; }

        public int X
        {
            get; private set;
        }
        public int Y
        {
            get; private set;
        }

        public PinObject(ComponentObject comp, string designator, string net, string descriptor, PCB.IPCB_Pad pad)
        {
            component = comp;
            this.designator = designator;
            this.net = net;
            this.descriptor = descriptor;
            pcbPad = pad;

            UniqueID = "";
            if (pcbPad != null)
            {
                UniqueID = pcbPad.GetState_UniqueId();
                // Location and UniqueID are read once here. Setting PcbPad later does not refresh
                // them.
                X = pad.GetState_XLocation();
                Y = pad.GetState_YLocation();
            }
        }

        /// <summary>
        /// Returns the descriptor, which may be null.
        /// </summary>
        public override string ToString()
        {
            return descriptor;
        }
    }
}
