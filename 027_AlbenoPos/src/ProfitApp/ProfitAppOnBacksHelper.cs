/*
 * Prepares ProfitApp data for a return against an earlier receipt. It works out how much of the
 * original ProfitApp payment goes back, sends the cancel request and turns the response into a
 * PaymentsCashBack record. The payment amount is fixed once in the constructor from the returned
 * items and their stored ProfitApp details. Both the cancel request and PaymentAmount use that
 * value.
 */
namespace Albeno.Pos.ProfitApp {
	using ProfitApp;
	using ProfitAppAPIv2;
	using Albeno.Pos.Hosts;

	internal class ProfitAppOnBacksHelper {
		private BackCollection backs;
		private Host host;
		private decimal paymentAmount;

		internal ProfitAppOnBacksHelper(BackCollection backs, Host host) {
			this.backs = backs;
			this.host = host;
			this.paymentAmount = this.GetPaymentAmount();
		}

		/// <summary>
		/// Only an original Payment request with a positive ProfitApp amount yields a refund,
		/// capped at the returned total. For example, amount 50 with backs.Total 30 gives 30, and
		/// amount 20 with total 30 gives 20; any other case gives 0.
		/// </summary>
		private decimal GetPaymentAmount() {
			decimal payment = 0.0m;
			if (this.backs.ProfitAppOnBacks.AppRequestType == ProfitAppRequestType.Payment && this.backs.ProfitAppOnBacks.ProfitAppAmount > 0) {
				payment = this.backs.ProfitAppOnBacks.ProfitAppAmount > this.backs.Total ? this.backs.Total : this.backs.ProfitAppOnBacks.ProfitAppAmount;
			}
			return payment;
		}
		/// <summary>
		/// cancel koji ide sa vracanjem cashbeka
		/// </summary>
		internal ProfitAppCancelResponceError GetProfitAppCancelResponceError() {
			// The cancel command receives the host, the returned items and the capped payment
			// amount computed at construction.
			ProfitAppCommandCancel profitAppCancel = new ProfitAppCommandCancel(this.host, this.backs, this.paymentAmount);
			return profitAppCancel.Request();
		}

		/// <summary>
		/// Expects profitAppPayment to be built from a transaction response, because it reads
		/// Payload and RequestParameters.CashbackBase. The record is always marked Cancel, and the
		/// response's string fields are converted to numbers.
		/// </summary>
		internal PaymentsCashBack GetPaymentsCashBack(ProfitAppTransactionResponse responce, ProfitAppCancelResponceError profitAppPayment) {
			PaymentsCashBack result = new PaymentsCashBack() {
				Pk_Id = 0,
				RequestId = responce.request_id,
				TransactionId = Albeno.Pos.SCO.Converter.Convert2Long(responce.transaction_id),
				TransactionFee = Albeno.Pos.SCO.Converter.Convert2Decimal(responce.transaction_fee),
				CashBack = Albeno.Pos.SCO.Converter.Convert2Decimal(responce.cashback),
				Currency = responce.currency,
				AppRequestType = ProfitAppRequestType.Cancel,
				PayLoad = profitAppPayment.Payload,
			};

			// ReceiptAmount is the stored cashback base formatted with two decimals in neutral
			// digits, so 12.5 becomes "12.50". BaseAmount repeats the base that was sent with the
			// cancel request.
			ProfitAppPaymentParameter param = new ProfitAppPaymentParameter() {
				Code = this.backs.ProfitAppOnBacks.Code,
				Currency = this.host.User.Point.Sector.Unit.CurrencyDisplayShortName,
				CashierCode = this.host.User.Id,
				BaseAmount = profitAppPayment.RequestParameters.CashbackBase,
				ReceiptAmount = this.backs.ProfitAppOnBacks.CashBackBase.ToString("0.00", Albeno.Pos.Formats.Digits.Neutral),
                ReceiptNumber = new Albeno.Pos.UI.Forms.WposDocument2ReceiptLink(this.host.User.Point.Sector.Id.ToString(), this.host.PosNumber.ToString(), this.host.User.Point.Receipt.ToString(), this.host.User.Ptr, "{1}-{2}",
                    new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(this.host.GetCompany.PUBusinessUnitCode, this.host.User.Point.PUTcrCode)).GetLink, RequestId = responce.request_id,
                TerminalId = this.host.PosNumber.ToString(),
				TerminalName = this.host.User.Point.Name
			};

			result.RequestParameter = param;
			return result;
		}

		internal decimal PaymentAmount {
			get { return this.paymentAmount; }
		}
	}
}
