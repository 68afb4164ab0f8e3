/*
 * Shows the cashier a ProfitApp choice dialog and maps the result to a ProfitAppDialogResult.
 * Which dialog appears depends on the request type given at construction. With no request yet, the
 * apply path offers a choice between the loyalty card and ProfitApp, but only when a loyalty card
 * is active on the receipt. With any existing request, it asks whether to cancel that request.
 */
namespace Albeno.Pos.ProfitApp {
	using System;
	using System.Windows.Forms;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.UI.Forms;
	using Albeno.Pos.UI;

	internal class ProfitAppDialog {
		private bool activeLoyalty = false;
		private ProfitAppRequestType profitAppHelper = ProfitAppRequestType.None;
		/// <summary>
		/// These are button text indices for the Permit dialog; the loyalty index and the dialog
		/// message change together for SuperCard and GarraNor cards.
		/// </summary>
		private int loyaltyButton = 421;
		private int profitAppButton = 920;
		private readonly string dialogMessage = "Loyalty kartica";

		internal ProfitAppDialog(bool activeLoyalty, LoyaltyCardType loyaltyCardType, ProfitAppRequestType profitAppHelper) {
			this.activeLoyalty = activeLoyalty;
			this.profitAppHelper = profitAppHelper;

			if (loyaltyCardType == LoyaltyCardType.SuperCard) {
				loyaltyButton = 921;
				dialogMessage = Strings.List[921];
			}

			if (loyaltyCardType == LoyaltyCardType.GarraNor) {
				loyaltyButton = 922;
				dialogMessage = Strings.List[922];
			}
		}

		/// <summary>
		/// None goes to the apply dialog, and every other request type goes to the cancel
		/// confirmation.
		/// </summary>
		internal ProfitAppDialogResult Dialog(IWin32Window owner) {
			switch (this.profitAppHelper) {
				case ProfitAppRequestType.None:
					return this.DialogProfitAppApply(owner);
				default:
					return this.DialogCancelProfitAppCancel(owner);
			}
		}
		/// <summary>
		/// Dialog meni osnovice za cashback; ukoliko je loyalty kartica aktivna na racunu
		/// omogucava se i izbor cashback-a i izbor loyalty kartice
		/// </summary>
		private ProfitAppDialogResult DialogProfitAppApply(IWin32Window owner) {
			// Without an active loyalty card no dialog is shown and ProfitApp is returned
			// directly.
			ProfitAppDialogResult result = ProfitAppDialogResult.ProfitApp;
			//se otvara dialog za osnovicu cashbeka
			if (this.activeLoyalty) {
				using (Permit p = new Permit(string.Format("Kada je {0} prijavljena, PROFITAPP opcija nije dostupna!", dialogMessage.ToUpper()), "Izaberite jednu opciju", true)) {
					p.CustomButtonText(loyaltyButton, profitAppButton);
					p.StartPosition = FormStartPosition.CenterScreen;
					p.ShowDialog(owner);
					// Only a Cancel result switches to ProfitAppCancel; any other result keeps
					// ProfitApp.
					if (p.Result == ThreeStateResultType.Cancel) {
						result = ProfitAppDialogResult.ProfitAppCancel;
					}
				}
			}
			return result;
		}

		private ProfitAppDialogResult DialogCancelProfitAppCancel(IWin32Window owner) {
			using (Permit p = new Permit("Da li želite da poništite PROFITAPP prijavu?", "Izaberite jednu opciju", true)) {
				p.StartPosition = FormStartPosition.CenterScreen;
				p.ShowDialog(owner);
				// Confirming with Ok returns None, which drops the ProfitApp choice; any other
				// result keeps ProfitApp.
				if (p.Result == ThreeStateResultType.Ok) {
					return ProfitAppDialogResult.None;
				}
			}
			return ProfitAppDialogResult.ProfitApp;
		}
	}
}
