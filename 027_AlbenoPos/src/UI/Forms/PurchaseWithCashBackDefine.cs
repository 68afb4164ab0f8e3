/*
 * Joins one cash back payment method to its deposit and its cash payment method; any of them can
 * be null when its id was never added to the factory.
 */
using Albeno.Pos.Hosts;
namespace Albeno.Pos.UI.Forms {

	internal class PurchaseWithCashBackDefine {

		#region Data Members

		public Deposit DepositCashBack {
			get ;
			set ;
		}

		public PaymentMethod PaymentMethod {
			get;
			set;
		}

		public PaymentMethod CashBack {
			get;
			set;
		}

		#endregion Data Members
	}
}
