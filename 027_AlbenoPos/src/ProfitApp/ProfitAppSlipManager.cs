/*
 * Builds the text of the ProfitApp slip printed with a receipt, as lines laid out in 32 columns.
 * One constructor serves a sale draft. The other serves a return against earlier items, and also
 * works out how much of an original ProfitApp payment is refunded as points. Slip reads the
 * PaymentsCashBack record captured at construction and lays out the header, identifiers, amounts
 * and cashback section according to its request type. GenerateSlip wraps that single slip in a
 * list.
 */
namespace Albeno.Pos.ProfitApp {
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.UI.Forms;
    using Albeno.Pos.SCO;
	using Albeno.Pos.Devices.ThermalPrinter;
	
	internal class ProfitAppSlipManager : IProfitAppSlipManager {
		private PaymentsCashBack paymentsCashBack;
		private decimal totals = 0.0m;
		private decimal profitAppPaymentVoid = 0.0m;
		private Host host = null;

		/// <summary>
		/// In the sale path there is no host, so Slip leaves out the store and footer lines, and no
		/// points refund applies.
		/// </summary>
		internal ProfitAppSlipManager(Draft draft) {
			this.paymentsCashBack = draft.Payments.PaymentsCashBack;
			this.totals = draft.Items.Total;
		}

		/// <summary>
		/// In the return path the host is kept so the slip gets store and footer lines. The points
		/// refund uses the same capping as ProfitAppOnBacksHelper: ProfitAppAmount 50 against a
		/// return total of 30 gives 30. Any exception during the check leaves 0.
		/// </summary>
		internal ProfitAppSlipManager(BackCollection backs, decimal totals, Host host) {
			this.paymentsCashBack = backs.PaymentsCashBack;
			this.host = host;
			this.totals = totals;
			try {
				//ukoliko je povracaj artikala nakon placanja profitapp loyaltyem, izracunati iznos
				//koji se vraca u bodovima
				if (backs.ProfitAppOnBacks.AppRequestType == ProfitAppRequestType.Payment && backs.ProfitAppOnBacks.ProfitAppAmount > 0) {
					this.profitAppPaymentVoid = backs.ProfitAppOnBacks.ProfitAppAmount > backs.Total ? backs.Total : backs.ProfitAppOnBacks.ProfitAppAmount;
				}
			}
			catch {
				this.profitAppPaymentVoid = 0.0m;
			}
		}

        public StringCollection Slip() {
			// No cashback record means no slip, and callers receive null.
			if (this.paymentsCashBack == null) {
				return null;
			}
			StringCollection slip = new StringCollection();
			
			if (this.host != null) {
				slip.Add(this.host.User.Point.Sector.Unit.Name);
				slip.Add(this.host.User.Point.Sector.Name);
				slip.Add(this.host.User.Point.Name);
			}
			slip.Add(new string('*', 32));
			slip.Add(new string(' ', 11) + "PROFIT APP" + new string(' ', 11));
			slip.Add(new string('*', 32));
			string id;
			string id2;
			// The ID label takes 3 columns and the value 29, so a code of up to 28 characters fits
			// on the ID line. A longer code gets its own line, cut to 32; for example, a
			// 30-character code leaves the ID line blank and prints all 30 characters below it.
			if (this.paymentsCashBack.RequestParameter.Code.Length > 28) {
				id = string.Empty;
				id2 = this.paymentsCashBack.RequestParameter.Code.Length > 32 ? this.paymentsCashBack.RequestParameter.Code.Substring(0, 32) : this.paymentsCashBack.RequestParameter.Code;
			}
			else {
				id = this.paymentsCashBack.RequestParameter.Code;
				id2 = string.Empty;
			}
			slip.Add(string.Format("{0,-3}{1,29}", "ID:", id));
			if (!string.IsNullOrEmpty(id2)) {
				slip.Add(id2);
			}
			slip.Add(string.Format("{0,-13}{1,19}", "Transakcija:", this.paymentsCashBack.TransactionId));
			slip.Add(new string(' ', 32));
			if (this.paymentsCashBack.AppRequestType != ProfitAppRequestType.Cancel) {
				slip.Add(string.Format("{0,-16}{1,16}", "Iznos racuna:", this.totals.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
			}
			else {
				// On a return the points part is split off. A total of 100 with 30 refunded as
				// points prints 100 as the return, 70 as money and 30 as points; with no points
				// refund only the return amount appears.
				decimal exchange = this.totals - this.profitAppPaymentVoid;
				slip.Add(string.Format("{0,-15}{1,17}", "Iznos povrata:", this.totals.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
				if (exchange > 0 && this.profitAppPaymentVoid > 0) {
					slip.Add(string.Format("{0,-15}{1,17}", "* Povrat novca:", exchange.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
				}
				if (this.profitAppPaymentVoid > 0) {
					slip.Add(string.Format("{0,-16}{1,16}", "* Povrat bodova:", this.profitAppPaymentVoid.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
				}
			}
			// CashBack and Cancel show the base sent with the request, parsed from its string
			// form; Payment shows the base amount kept for the payment instead.
			if (this.paymentsCashBack.AppRequestType == ProfitAppRequestType.CashBack || this.paymentsCashBack.AppRequestType == ProfitAppRequestType.Cancel) {
				slip.Add(string.Format("{0,-19}{1,13}", "ProfitApp osnovica:", Converter.Convert2Decimal(this.paymentsCashBack.RequestParameter.BaseAmount).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
			}
			if (this.paymentsCashBack.AppRequestType == ProfitAppRequestType.Payment) {
				slip.Add(string.Format("{0,-19}{1,13}", "ProfitApp osnovica:", this.paymentsCashBack.CashbackBaseAmountPayment.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
			}
			slip.Add(new string('*', 32));
			slip.Add(new string(' ', 6) + "CASHBACK  SREDSTVA" + new string(' ', 6));
			slip.Add(new string('*', 32));
			// The same CashBack value is labelled as collected for sales and payments, and as
			// reversed for returns. Payment also adds the spent amount, taken from the request's
			// base amount.
			if (this.paymentsCashBack.AppRequestType != ProfitAppRequestType.Cancel) {
				slip.Add(string.Format("{0,-20}{1,12}", "Prikupljeno racunom:", this.paymentsCashBack.CashBack.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
			}
			else {
				slip.Add(string.Format("{0,-20}{1,12}", "Storno povratom:", this.paymentsCashBack.CashBack.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
			}
			if (this.paymentsCashBack.AppRequestType == ProfitAppRequestType.Payment) {
				slip.Add(string.Format("{0,-20}{1,12}", "Utroseno placanjem:", Converter.Convert2Decimal(this.paymentsCashBack.RequestParameter.BaseAmount).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
			}
			
			if (this.host != null) {
				slip.Add(new string('*', 32));
				// The footer prints the POS number with the receipt counter minus one, so POS 3
				// and counter 58 give [3-57]. It then prints the user name and the current local
				// time.
				string receiptId = "[" + this.host.PosNumber + "-" + (this.host.User.Point.Receipt - 1) + "]";
				slip.Add(receiptId);
				slip.Add(this.host.User.Name);
				slip.Add(System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
			}
			return slip;
		}

        /// <summary>
        /// Returns null when Slip does, and otherwise a one-element list.
        /// </summary>
        public IList<StringCollection> GenerateSlip() {
			StringCollection receipt = this.Slip();
			if (receipt == null) {
				return null;
			}
			IList<StringCollection> slip = new List<StringCollection>();
			slip.Add(receipt);
			return slip;
		}
	}
}
