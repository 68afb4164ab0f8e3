/*
 * One configured pairing: a cash back deposit id and its cash payment id.
 */
namespace Albeno.Pos.UI.Forms {
	
	internal class PurchaseWithCashBackBase {

		#region Data Members

		public int DepositId {
			get;
			set;
		}

		public int CashBackId {
			get;
			set;
		}

		#endregion Data Members
	}
}
