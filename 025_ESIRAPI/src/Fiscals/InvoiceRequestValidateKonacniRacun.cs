/*
 * Validates a final-invoice request as a chain that stops at the first error: an optional buyer ID
 * prefix check, then the reference-document check, then positive advance amounts. The stored type
 * decides whether the buyer ID check runs and, through the reference validator, which message that
 * check reports.
 */
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidateKonacniRacun : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private IInvoiceRequestValidate requestPibJmbg;
        private IInvoiceRequestValidate requestRef;
        private InvoiceRequestValidatorType type;
        public InvoiceRequestValidateKonacniRacun(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;
            this.requestPibJmbg = new InvoiceRequestValidatePibJmbg(requestParameters);
            this.type = type;
            this.requestRef = new InvoiceRequestValidateRef(requestParameters, type);
        }
        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // For PrometProdajaKonacniRacunB2C the PIB/JMBG check is skipped, so B2C final
            // invoices need no "10:" or "11:" buyer ID; every other type runs it.
            var error = type == InvoiceRequestValidatorType.PrometProdajaKonacniRacunB2C ? null : requestPibJmbg.Validated();
            if (error != null)
            {
                return error;
            }

            error = requestRef.Validated();

            if (error != null)
            {
                return error;
            }

            // PayedInAdvanced and VatInAdvanced must both be present and greater than zero; for
            // example, 500 paid with VAT 0 fails with message 23.
            if (requestParameters.PayedInAdvanced == null || (requestParameters.PayedInAdvanced <= 0 && requestParameters.PayedInAdvanced != null)
                || requestParameters.VatInAdvanced == null || (requestParameters.VatInAdvanced <= 0 && requestParameters.VatInAdvanced != null))
            {
                return new Errors(string.Format("{0}: {1}", MessagesPrinter.List[16],
                                  MessagesPrinter.List[23]), ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
