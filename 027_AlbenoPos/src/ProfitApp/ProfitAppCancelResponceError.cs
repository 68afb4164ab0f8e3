/*
 * Holds the outcome of a ProfitApp cancel request in one of two shapes, chosen by constructor. One
 * shape is a transaction result carrying the response, the request parameters and the payload. The
 * other is an error with its status type. Each constructor leaves the other shape's fields at
 * their defaults, so callers tell the shapes apart by which properties are set.
 */
namespace Albeno.Pos.ProfitApp {
	using ProfitAppAPIv2;

	internal class ProfitAppCancelResponceError {
		private ProfitAppTransactionResponse responce;
		private ProfitAppCancelParameter requestParameters;
		private Errors error;
		private ProfitAppStatusType statusType;
		private string payload;

		internal ProfitAppCancelResponceError(IProfitAppTransaction responce, ProfitAppCancelParameter requestParameters) {
			this.responce = responce.ProfitAppTransactionResponse;
			this.requestParameters = requestParameters;
			this.payload = responce.PayLoad;
		}

		/// <summary>
		/// In the error shape, Responce and RequestParameters stay null and Payload is set to empty
		/// rather than null. The error is logged at construction and reads error.Message, so error
		/// must not be null.
		/// </summary>
		internal ProfitAppCancelResponceError(Errors error, ProfitAppStatusType statusType) {
			this.error = error;
			this.statusType = statusType;
			this.payload = string.Empty;
			Logger.Log.ErrorFormat("ProfitAppCancelResponceError => {0}, ProfitAppStatusType => {1}", this.error.Message, this.statusType);
		}

		internal ProfitAppTransactionResponse Responce {
			get { return this.responce; }
		}

		internal Errors Error {
			get { return this.error; }
		}

		internal ProfitAppCancelParameter RequestParameters {
			get { return this.requestParameters; }
		}

		internal ProfitAppStatusType StatusType {
			get { return this.statusType; }
		}

		internal string Payload {
			get { return this.payload; }
		}
	}
}
