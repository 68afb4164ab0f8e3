/*
 * Checks a refund request in two steps: the buyer id must start with one of the listed prefixes,
 * and only then is an InvoiceRequestValidateRef, built over the same parameters and validator
 * type, run. Validated returns null when both checks pass, and otherwise the first Errors found.
 */
using System.Linq;

namespace ESIR_API.Fiscals
{
    /// <summary>
    /// Validator for Refundacija
    /// </summary>
    public class InvoiceRequestRefundacijaB2C : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private string[] valuesBuyerId;
        private IInvoiceRequestValidate requestRef;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requestParameters">Racun.</param>
        public InvoiceRequestRefundacijaB2C(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;
            this.valuesBuyerId = new string[] { string.Format("{0}:", 20),
                                                string.Format("{0}:", 21),
                                                string.Format("{0}:", 22),
                                                string.Format("{0}:", 23)};
            // This is built even when requestParameters is null, but in that case Validated
            // returns before it is used.
            this.requestRef = new InvoiceRequestValidateRef(requestParameters, type);
        }

        /// <summary>
        /// Validation.
        /// </summary>
        public Errors Validated()
        {
            if (this.requestParameters == null)
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);

            if (string.IsNullOrEmpty(this.requestParameters.BuyerId) || (!this.valuesBuyerId.Any(this.requestParameters.BuyerId.StartsWith)))
            {
                return new Errors(string.Format("{0}:{1}", MessagesPrinter.List[16], MessagesPrinter.List[17]), ErrorType.ParameterValidation);
            }

            // This runs only after the buyer id check passes, so a refund with a bad id reports
            // that error and not the reference validator's.
            Errors temp = this.requestRef.Validated();
            if (temp != null)
                return temp;
            return null;
        }
    }
}
