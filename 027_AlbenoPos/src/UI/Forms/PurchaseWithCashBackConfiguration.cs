/*
 * Carries the cash back settings: the payment-method pairings, the global maximum amount and the
 * preset amounts offered as buttons. All three are fixed at construction and only read afterwards.
 * The cash back dialog reads the maximum and the presets through the sector.
 */
namespace Albeno.Pos.UI.Forms {
	using System.Collections.Generic;

	internal class PurchaseWithCashBackConfiguration {

		#region Private data members 

		private IList<PurchaseWithCashBackDefine> purchaseWithCashBackDefine;
		private int purchaseWithCashBackMaxValueGlobal;
		private IList<int> purchaseWithCashBackPRedefinedValues;
		#endregion Private data members

		#region Constructor 

		internal PurchaseWithCashBackConfiguration(IList<PurchaseWithCashBackDefine> purchaseWithCashBackDefine,
                                                   int purchaseWithCashBackMaxValueGlobal,
			                                       IList<int> purchaseWithCashBackPRedefinedValues) { 
		
		    this.purchaseWithCashBackDefine = purchaseWithCashBackDefine;
			this.purchaseWithCashBackMaxValueGlobal =  purchaseWithCashBackMaxValueGlobal;
			this.purchaseWithCashBackPRedefinedValues = purchaseWithCashBackPRedefinedValues;
		}

		#endregion Constructor 

		#region Public data members

		internal IList<PurchaseWithCashBackDefine> PurchaseWithCashBackDefine {
			get {
				return this.purchaseWithCashBackDefine;
			}
		}

		internal int PurchaseWithCashBackMaxValueGlobal {
			get {
				return this.purchaseWithCashBackMaxValueGlobal;
			}
		}

		internal IList<int> PurchaseWithCashBackPRedefinedValues {
			get {
				return this.purchaseWithCashBackPRedefinedValues;
			}
		}

		/// <summary>
		/// Cash back is on when at least one pairing was configured; an empty list turns it off.
		/// </summary>
		internal bool Use { 
			get { 
				return purchaseWithCashBackDefine.Count > 0; 
			}
		}

		#endregion Public data members
	}
}
