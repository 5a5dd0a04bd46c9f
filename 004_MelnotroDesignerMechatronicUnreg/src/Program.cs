/*
 * Creates the licensing service, initializes it with fixed product and item ids, and opens the
 * deactivation wizard only when IsShowDeactivate returns true; otherwise it exits doing nothing.
 */
namespace Melnotro.Designer.Mechatronic.Unregister64
{
	class Program
	{
		const int SWLicensingADProductId = 169;
		const int SWLicensingADItemId = 169;

		static void Main(string[] args)
		{
			Melnotro.Designer.Mechatronic.HostingSW.SWLicensingService swLicServ = new Melnotro.Designer.Mechatronic.HostingSW.SWLicensingService();
			swLicServ.Initialize(SWLicensingADProductId, SWLicensingADItemId);
			if (swLicServ.IsShowDeactivate()) // Check if license is activated
			{
				swLicServ.RunDeactivationWizard();
			}
		}
	}
}
