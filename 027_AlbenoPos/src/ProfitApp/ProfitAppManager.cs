/*
 * Decides which ProfitApp request type applies to a draft, based on the loyalty button the cashier
 * chose. A request type already fixed at construction wins outright. Otherwise no choice gives
 * None and the payment button gives Payment. Any other choice gives CashBack, but only if the
 * draft has a positive cashback base.
 */
namespace Albeno.Pos.ProfitApp {
	using Albeno.Pos.UI.Forms;
	using Albeno.Pos;
	using Albeno.Pos.UI;

	internal class ProfitAppManager {
		private System.Windows.Forms.IWin32Window owner;
		private ProfitAppRequestType profitAppTransType;

		internal ProfitAppManager(System.Windows.Forms.IWin32Window owner, ProfitAppRequestType profitAppTransType) {
			this.owner = owner;
			this.profitAppTransType = profitAppTransType;
		}

        internal ProfitAppRequestType Manage(Draft draft, LoyaltyButtonChoiceType loyaltyButtonChoice) {
            // A preset type is returned as is, without logging or looking at the draft.
            if (profitAppTransType != ProfitAppRequestType.None) {
                return profitAppTransType;
            }
			if (Logger.Log.IsInfoEnabled) {
				Logger.Log.Info(string.Format("Manage on ProfitAppManager => Permit Dialog: {0}", loyaltyButtonChoice.ToString()));
			}
			if (loyaltyButtonChoice == LoyaltyButtonChoiceType.None) {
				if (Logger.Log.IsInfoEnabled) {
					Logger.Log.Info(string.Format("Manage on ProfitAppManager => Cancelled"));
				}
				return ProfitAppRequestType.None;
			}
			if (loyaltyButtonChoice == LoyaltyButtonChoiceType.ProfitAppPayment) {
				if (Logger.Log.IsInfoEnabled) {
					Logger.Log.Info(string.Format("Manage on ProfitAppManager => ProfitAppRequestType.Payment"));
				}
				return ProfitAppRequestType.Payment;
			}
			// This is reached for every choice other than None and ProfitAppPayment; the cashback
			// base is the draft's CashBackTotal, requested with an empty filter argument.
			DraftToProfitAppHelper d = new DraftToProfitAppHelper(draft);
			if (Logger.Log.IsInfoEnabled) {
				Logger.Log.Info(string.Format("Manage on ProfitAppManager => using DraftToProfitAppHelper to check CashBackTotal amount"));
			}
			decimal cashBackBase = d.GetTotals(TradeItemTotals.CashBackTotal, string.Empty);
			// A base of 0 or less, for example a draft whose items give CashBackTotal 0, shows an
			// alert over the owner window and returns None.
			if (cashBackBase <= 0) {
				MessageAlert.Show(this.owner, "Iznos osnovice za obračun cashback je nula. Opcija nije dostupna");
				if (Logger.Log.IsInfoEnabled) {
					Logger.Log.Info("warning: CashBack wil not be allowed. CashBackTotal is = " + cashBackBase);
				}
				return ProfitAppRequestType.None;
			}
			if (Logger.Log.IsInfoEnabled) {
				Logger.Log.Info(string.Format("Manage on ProfitAppManager => ProfitAppRequestType.CashBack"));
			}
			return ProfitAppRequestType.CashBack;
		}
	}
}
