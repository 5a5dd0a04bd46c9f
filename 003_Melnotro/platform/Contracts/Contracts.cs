/*
 * Declares the contracts the connector's parts meet. They are interfaces and enums with no bodies,
 * so all behaviour lives in the classes that implement or export them. Several interfaces take an
 * Initialize call carrying the context they work in, such as product and item ids, the host
 * object, the application type or an owner.
 */
namespace Melnotro.Designer.Mechatronic.Contracts
{
    /// <summary>The licence of the connector: activation, online (portal) licensing and check-in.</summary>
    public interface IPlatformLicensingService
    {
        void Initialize(int productId, int itemId);
        bool IsShowActivate();
        bool RunActivationWizard();
        bool IsShowDeactivate();
        bool RunDeactivationWizard();
        bool IsShowSNLManager();
        bool RunSNLWizard();
        void ShowLicenseInfo();
        bool OnlineIsEnabled();
        bool OnlineIsOffline();
        bool OnlineToOffline();
        bool OfflineToOnline();
        bool IsShowTakeLicenseOffline();
        bool OnlineLogoff();
        bool IsShowLogoff();
        /// <summary>
        /// Returns its verdict as a bool and passes a text for it through message, which every
        /// implementation must assign before returning.
        /// </summary>
        bool OnIdle(out string message);
        bool CheckIn();
        void Terminate();
    }

    /// <summary>Holds the application the connector runs in.</summary>
    public interface IPlatformHostingService
    {
        void Initialize(object host);
    }

    /// <summary>
    /// Has one member, so a flavor check can only yield SOLIDWORKS.
    /// </summary>
    public enum PlatformFlavor
    {
        SOLIDWORKS
    }

    public interface IFlavor
    {
        PlatformFlavor Flavor { get; }
    }

    public enum HostingApplicationType
    {
        ECAD
    }

    public interface IUiService
    {
        void Initialize(HostingApplicationType applicationType);
    }

    /// <summary>The connector's user interface inside the ECAD application.</summary>
    public interface IAdUiService
    {
        void Initialize(object owner);
        void ShowCollaborationUi();
    }

    public interface IProjectService
    {
        void SetCurrentDocument(string path);
    }

    public enum DataChangeType
    {
        Add,
        Change,
        Delete,
        Modify
    }

    public enum DataChangeObjectType
    {
        Board,
        Component,
        ComponentType
    }

    /// <summary>Which design changes are detected, and which of them may be applied.</summary>
    public interface IDesignChangesPolicy
    {
        bool DetectComponentTypeFootprintChange { get; set; }
        bool DetectComponentTypeFree3DModelChange { get; set; }
        bool DetectComponentTypePropertiesChanges { get; set; }
        bool DetectCopperChanges { get; set; }
        bool DetectBoardColorChange { get; set; }
        bool DetectBoardThicknessChange { get; set; }
        bool DetectComponentLockedStateChange { get; set; }
        /// <summary>
        /// Keyed by the pair of change kind and object kind, e.g. Delete with Component, so each of
        /// the twelve combinations can be set on its own.
        /// </summary>
        void IsChangeEnableSet(DataChangeType changeType, DataChangeObjectType objectType, bool enabled);
        void ChangeEnableDescriptionSet(DataChangeType changeType, DataChangeObjectType objectType, string description);
    }

    public enum UiFormType
    {
        InformativeMessage,
        ErrorMessage,
        ProgressBar
    }

    /// <summary>Creates the connector's views; exported by the optional views assembly.</summary>
    public interface IUiViewsFactory
    {
        /// <summary>
        /// Returns object, so the caller casts the view to the type it expects.
        /// </summary>
        object CreatePanelControl();
        object CreateUiDialogForm(UiFormType formType, object viewModel);
    }
}

namespace Melnotro.Designer.Mechatronic.Contracts.Composition
{
    /// <summary>Composes objects created outside the container and resolves its parts.</summary>
    public interface IComponentCompositionService
    {
        void SatisfyImportsOnce(object part);
        /// <summary>
        /// Hands back a part by its type, while SatisfyImportsOnce fills the imports of an object
        /// the caller already holds.
        /// </summary>
        T Resolve<T>();
    }
}
