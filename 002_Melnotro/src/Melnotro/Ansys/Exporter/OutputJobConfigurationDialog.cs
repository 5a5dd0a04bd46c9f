/*
 * Gives the output job a settings dialog object whose Show returns false without opening a window.
 */
using System.Runtime.InteropServices;
using CSharpPlugin;
using DXP;

namespace Melnotro.Ansys.Exporter
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)] 
    public class OutputJobConfigurationDialog
    {
        public bool Show(OutputJobSettings settings)
        {
            return false;
        }
    }
}
