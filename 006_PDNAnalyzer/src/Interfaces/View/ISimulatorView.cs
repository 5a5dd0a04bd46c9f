/*
 * Simulator panel view with three fixed net views for source power, load power and ground, methods
 * that add net, component and load views, and reset, update and layout calls.
 */
namespace PDNAnalyzer.Interfaces.View
{
    interface ISimulatorView
    {
        void Reset();

        void UpdateView();

        INetNameView SourcePowerNetView { get; }

        INetNameView LoadPowerNetView { get; }

        INetNameView GroundNetView { get; }

        INetNameView AddNetView();

        IComponentView AddComponentView();

        ISourceModelView SourceView();

        ILoadModelView LoadView();

        ILoadModelView AddLoadView();

        void AdjustSubviewsLocation();
    }
}
