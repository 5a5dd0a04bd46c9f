/*
 * Holders for connector state. Display names live in a static class. Export switches sit behind an
 * interface, and the host object and hosting application type are kept in MEF-exported services.
 * Each value is stored as given, with no checks, and a later set replaces it.
 */
using System.ComponentModel.Composition;
using Melnotro.Designer.Mechatronic.Contracts;

namespace Melnotro.Designer.Mechatronic.Platform
{
    /// <summary>The names the connector shows, set by the module that hosts it.</summary>
    public static class PlatformStrings
    {
        /// <summary>
        /// Static, and null until the host assigns them.
        /// </summary>
        public static string PlatformName { get; set; }
        public static string ProductName { get; set; }
    }

    /// <summary>What the connector exports to the other side.</summary>
    public interface IPlatformSettingsService
    {
        bool ExportComponentParameters { get; set; }
        bool ExportCopper { get; set; }
        bool ExportTopAndBottomCopperOnly { get; set; }
    }

    [Export(typeof(IPlatformSettingsService))]
    public class PlatformSettingsService : IPlatformSettingsService
    {
        /// <summary>
        /// All three switches are false until set.
        /// </summary>
        public bool ExportComponentParameters { get; set; }
        public bool ExportCopper { get; set; }
        public bool ExportTopAndBottomCopperOnly { get; set; }
    }

    [Export(typeof(IPlatformHostingService))]
    public class PlatformHostingService : IPlatformHostingService
    {
        public object Host { get; private set; }

        /// <summary>
        /// A later call replaces the stored host.
        /// </summary>
        public void Initialize(object host)
        {
            Host = host;
        }
    }

    [Export(typeof(IUiService))]
    public class UiService : IUiService
    {
        public HostingApplicationType ApplicationType { get; private set; }

        public void Initialize(HostingApplicationType applicationType)
        {
            ApplicationType = applicationType;
        }
    }
}
