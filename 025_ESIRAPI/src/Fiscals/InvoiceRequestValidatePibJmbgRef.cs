/*
 * Runs the buyer ID prefix check and then the reference-document check, returning the first
 * non-null error or null when both pass. The type is only forwarded to the reference validator,
 * which uses it to choose its message.
 */
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidatePibJmbgRef : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private IInvoiceRequestValidate requestPibJmbg;
        private IInvoiceRequestValidate requestRef;
        public InvoiceRequestValidatePibJmbgRef(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;
            this.requestPibJmbg = new InvoiceRequestValidatePibJmbg(requestParameters);
            this.requestRef = new InvoiceRequestValidateRef(requestParameters, type);
        }
        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            var error = requestPibJmbg.Validated();
            if (error != null)
            {
                return error;
            }

            // Reached only when the buyer ID is valid.
            error = requestRef.Validated();

            if (error != null)
            {
                return error;
            }
            return null;
        }
    }
}
