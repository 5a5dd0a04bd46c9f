using System.ComponentModel.Composition;
using Melnotro.Designer.Mechatronic.Contracts;

namespace Melnotro.Designer.Mechatronic.Solidworks.AD
{
    /// <summary>
    /// Shows the collaboration panel in the ECAD host. The panel comes from the views assembly,
    /// which is optional: without it there is no panel to show.
    /// </summary>
    [Export(typeof(IAdUiService))]
    public class AdUiService : IAdUiService
    {
        [Import(AllowDefault = true)] private IUiViewsFactory _viewsFactory;
        private object _owner;
        private object _panel;

        public void Initialize(object owner)
        {
            _owner = owner;
        }

        public void ShowCollaborationUi()
        {
            if (_viewsFactory == null)
                return;
            if (_panel == null)
                _panel = _viewsFactory.CreatePanelControl();
            DXP.GlobalVars.Client.ShowWpfPanel(_panel);
        }
    }
}
