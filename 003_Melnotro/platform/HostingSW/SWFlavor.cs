/*
 * Reports the hosting platform as SOLIDWORKS to any part that imports IFlavor through MEF.
 */
using System.ComponentModel.Composition;
using Melnotro.Designer.Mechatronic.Contracts;

namespace Melnotro.Designer.Mechatronic.HostingSW
{
    [Export(typeof(IFlavor))]
    public class SWFlavor : IFlavor
    {
        public PlatformFlavor Flavor
        {
            get { return PlatformFlavor.SOLIDWORKS; }
        }
    }
}
