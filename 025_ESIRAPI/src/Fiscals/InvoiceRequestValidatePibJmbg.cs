/*
 * Checks that the buyer ID begins with "10:" or "11:" and returns a ParameterValidation error
 * built from messages 16 to 18 otherwise. The advance, final-invoice and PIB/JMBG-with-reference
 * validators each create one as their buyer ID step.
 */
using System.Linq;
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidatePibJmbg : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private string[] values;
        public InvoiceRequestValidatePibJmbg(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            values = new string[] { string.Format("{0}:", 10), string.Format("{0}:", 11) };
        }
        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // A null or empty BuyerId fails before StartsWith is reached; "10:123" passes, while
            // "101:23" does not, because its third character is not the colon.
            if (string.IsNullOrEmpty(requestParameters.BuyerId) || !values.Any(requestParameters.BuyerId.StartsWith))
            {
                return new Errors(string.Format("{0}:{1},{2}",
                               MessagesPrinter.List[16],
                               MessagesPrinter.List[17],
                               MessagesPrinter.List[18]),
                               ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
