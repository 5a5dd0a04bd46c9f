// Stand-in for the licence server behind the SOLIDWORKS licensing: it always refuses. No licence is
// ever active, nothing can be deactivated, and activation, deactivation, going offline or online and
// logging off fail. There is no key and nothing that passes it. Messages are printed.
using System;
using System.ComponentModel.Composition;
using Melnotro.Designer.Mechatronic.Contracts;

namespace Melnotro.Designer.Mechatronic.HostingSW
{
    [Export(typeof(IPlatformLicensingService))]
    public class SWLicensingService : IPlatformLicensingService
    {
        private int _productId;
        private int _itemId;

        public void Initialize(int productId, int itemId)
        {
            _productId = productId;
            _itemId = itemId;
        }

        private bool Refuse(string request)
        {
            Console.WriteLine("[licence] {0} failed: the licence server refused (product {1}, item {2})", request, _productId, _itemId);
            return false;
        }

        public bool IsShowActivate() { return true; }
        public bool RunActivationWizard() { return Refuse("activation"); }
        public bool IsShowDeactivate() { return false; }
        public bool RunDeactivationWizard() { return Refuse("deactivation"); }
        public bool IsShowSNLManager() { return false; }
        public bool RunSNLWizard() { return Refuse("network licence setup"); }

        public void ShowLicenseInfo()
        {
            Console.WriteLine("[licence] no licence is active (product {0}, item {1})", _productId, _itemId);
        }

        public bool OnlineIsEnabled() { return false; }
        public bool OnlineIsOffline() { return false; }
        public bool OnlineToOffline() { return Refuse("taking the licence offline"); }
        public bool OfflineToOnline() { return Refuse("putting the licence online"); }
        public bool IsShowTakeLicenseOffline() { return false; }
        public bool OnlineLogoff() { return Refuse("logoff"); }
        public bool IsShowLogoff() { return false; }

        public bool OnIdle(out string message)
        {
            message = "no licence is active";
            return false;
        }

        public bool CheckIn() { return Refuse("check-in"); }

        public void Terminate()
        {
            Console.WriteLine("[licence] session with the licence server closed");
        }
    }
}
