/*
 * Does the same deposit call as a no-op: DoDeposit books nothing and returns null, the success
 * value.
 */
namespace Albeno.Pos.UI.Forms {
	using System.Windows.Forms;

	using Albeno.Pos.Devices;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.UI;

	internal class FiscalDepositCashBackNone : IFiscalDepositCashBack {

		#region Overrides 

		public Errors DoDeposit(IFiscal fiscal, PaymentCollection paymentCollection, Host host) {
			return null;
		}
		#endregion Overrides
	}
}
