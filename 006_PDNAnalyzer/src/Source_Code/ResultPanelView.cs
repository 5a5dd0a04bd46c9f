/*
 * Hosts a panel view in the DXP server panel framework, exposed to COM through automatic dispatch.
 * SetSimulator passes a SimulatorManager to the ResultPanel form held by this view.
 */
using DXP;
using System.Runtime.InteropServices;

namespace PDNAnalyzer.Source_Code
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class ResultPanelView : ServerPanelView
    {
        public ResultPanelView(ServerPanelForm argForm, string argViewName, string argCaption)
            : base(argForm, argViewName, argCaption)
        {
        }

        protected override void ShowImpl()
        {
            base.ShowImpl();
        }

        internal void SetSimulator(SimulatorManager simulator)
        {
            var panel = this.Frm as ResultPanel;
            // A null simulator leaves the panel as it was.
            if (simulator != null)
            {
                panel.Init(simulator);
            }
        }
    }
}
