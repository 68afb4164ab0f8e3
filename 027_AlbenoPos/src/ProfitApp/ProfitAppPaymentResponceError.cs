/*
 * Holds the outcome of a ProfitApp payment request in one of two shapes, chosen by constructor.
 * One is a transaction result with the response, the request parameters, the payload and the
 * cashback base amount used for the payment. The other is an error with its status type. Each
 * constructor leaves the other shape's fields at their defaults.
 */
namespace Albeno.Pos.ProfitApp {
	using ProfitAppAPIv2;

	internal class ProfitAppPaymentResponceError {
		private ProfitAppTransactionResponse responce;
		private ProfitAppPaymentParameter requestParameters;
		private Errors error;
		private ProfitAppStatusType statusType;
		private decimal cashback_base_amount_payment;
		private string payload;

		internal ProfitAppPaymentResponceError(IProfitAppTransaction appPayment, ProfitAppPaymentParameter requestParameters, decimal cashback_base_amount_payment) {
			this.responce = appPayment.ProfitAppTransactionResponse;
			this.requestParameters = requestParameters;
			this.cashback_base_amount_payment = cashback_base_amount_payment;
			this.payload = appPayment.PayLoad;
		}

		/// <summary>
		/// In the error shape, the response and request parameters stay null, the base amount stays
		/// 0 and Payload is empty. The error is logged immediately, so error must not be null.
		/// </summary>
		internal ProfitAppPaymentResponceError(Errors error, ProfitAppStatusType statusType) {
			this.error = error;
			this.statusType = statusType;
			this.payload = string.Empty;
			Logger.Log.ErrorFormat("ProfitAppPaymentResponceError => {0}, ProfitAppStatusType => {1}", this.error.Message, this.statusType);
		}

		internal ProfitAppTransactionResponse Responce {
			get { return this.responce; }
		}

		internal Errors Error {
			get { return this.error; }
		}

		internal ProfitAppPaymentParameter RequestParameters {
			get { return requestParameters; }
		}

		internal ProfitAppStatusType StatusType {
			get { return this.statusType; }
		}

		internal decimal Cashback_base_amount_payment {
			get { return cashback_base_amount_payment; }
		}

		internal string Payload {
			get { return this.payload; }
		}
	}
}
