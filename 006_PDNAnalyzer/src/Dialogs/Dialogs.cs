// Declared for the build only: the connection graphic opens these on a double-click; issue 5
// (connection graphic) gives them their content.
using System.Collections.Generic;
using System.Windows.Forms;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;

namespace PDNAnalyzer.Dialogs
{
    public class SourcePropertyDialog : Form
    {
        public SourcePropertyDialog(SimulatorManager simulator) { }
    }

    public class LoadPropertyDialog : Form
    {
        public LoadPropertyDialog(SimulatorManager simulator) { }
    }

    public class ComponentPropertyDialog : Form
    {
        public void SetData(List<ComponentObject> components) { throw new System.NotImplementedException(); }
    }
}
