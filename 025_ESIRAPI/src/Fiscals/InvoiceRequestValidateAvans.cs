/*
 * Validates an advance request: after the null check, it delegates the buyer ID check to the
 * PIB/JMBG validator and then requires an issue date and time.
 */
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidateAvans : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private IInvoiceRequestValidate requestPibJmbg;
        public InvoiceRequestValidateAvans(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            this.requestPibJmbg = new InvoiceRequestValidatePibJmbg(requestParameters);
        }

        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // The delegated error is returned unchanged, so a bad buyer ID is reported before a
            // missing date.
            var error = requestPibJmbg.Validated();
            if (error != null)
            {
                return error;
            }

            // Only the presence of DateAndTimeOfIssue is checked, not its value.
            if (!requestParameters.DateAndTimeOfIssue.HasValue)
            {
                return new Errors(string.Format("{0}:{1}", MessagesPrinter.List[16],
                                  MessagesPrinter.List[26]), ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
