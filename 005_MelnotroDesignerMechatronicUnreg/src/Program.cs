/*
 * Sets up the licensing service for product and item 169, then runs the deactivation wizard when
 * the service says to.
 */
#region

using Melnotro.Designer.Mechatronic.HostingSW;

#endregion

namespace Melnotro.Designer.Mechatronic.Unregister32
{
	internal class Program
	{
		private const int SWLicensingADProductId = 169;
		private const int SWLicensingADItemId = 169;

		private static void Main(string[] args)
		{
			var licensing = new SWLicensingService();
			licensing.Initialize(SWLicensingADProductId, SWLicensingADItemId);
			// Otherwise Main ends without any further action.
			if (licensing.IsShowDeactivate())
			{
				licensing.RunDeactivationWizard();
			}
		}
	}
}
