/*
 * Validates a B2C refund request in two stages: the buyer ID must begin with "20:", "21:", "22:"
 * or "23:", and then a delegated reference-document check must pass. The first failing stage's
 * error is returned, and null means valid; no cost-center ID is checked here.
 */
using System;
using System.Linq;
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestRefundacijaB2C : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private string[] valuesBuyerId;
        private IInvoiceRequestValidate requestRef;
        public InvoiceRequestRefundacijaB2C(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;
            valuesBuyerId = new string[]
            {   string.Format("{0}:",20),
                string.Format("{0}:",21),
                string.Format("{0}:",22),
                string.Format("{0}:",23)
            };
            // The validator type is only passed through; the reference check uses it to pick the
            // message it reports, not to decide whether the request passes.
            requestRef = new InvoiceRequestValidateRef(requestParameters, type);
        }

        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            if (string.IsNullOrEmpty(requestParameters.BuyerId) || !valuesBuyerId.Any(requestParameters.BuyerId.StartsWith))
            {
                return new Errors(string.Format("{0}:{1}", MessagesPrinter.List[16], MessagesPrinter.List[17]),
                                      ErrorType.ParameterValidation);
            }

            // Runs only after the buyer ID passes, so a request failing both checks reports the
            // buyer ID error.
            var error = requestRef.Validated();

            if (error != null)
            {
                return error;
            }
            return null;
        }
    }
}
