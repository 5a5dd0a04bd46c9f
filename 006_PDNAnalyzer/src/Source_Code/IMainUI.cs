/*
 * Main panel UI that supplies its ServerPanelForm, receives notifications and PCB document state,
 * and handles layout and focus.
 */
namespace PDNAnalyzer.Source_Code
{
    public interface IMainUI
    {
        DXP.ServerPanelForm GetForm();
        void ReceiveNotification(DXP.INotification argNotification);
        void SetState_FromServerDocument(DXP.IServerDocument pcbDoc, SimulatorManager simulator);

        void UpdateLayout();
        void SetFocus();
    }
}
