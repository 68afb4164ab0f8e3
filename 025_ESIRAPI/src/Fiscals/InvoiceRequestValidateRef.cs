/*
 * Requires a referenced document, meaning ReferentDocumentDt has a value and
 * ReferentDocumentNumber is not null. The constructor maps the validator type to the message index
 * used when that check fails: final invoices use 22, refunds 24, copies 25 and advance refunds 27.
 */
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidateRef : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        /// <summary>
        /// Types outside the four groups leave messageId at its default 0, so message 0 is appended
        /// on failure; the mapping changes only the text, never whether validation passes.
        /// </summary>
        private int messageId;
        public InvoiceRequestValidateRef(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;

            // The if blocks are independent rather than else-if, but the four groups share no
            // type, so at most one assignment runs.
            if (type == InvoiceRequestValidatorType.PrometProdajaKonacniRacunB2B || type == InvoiceRequestValidatorType.PrometProdajaKonacniRacunB2C)
            {
                messageId = 22;
            }
            if (type == InvoiceRequestValidatorType.PrometRefundacijaB2B || type == InvoiceRequestValidatorType.PredracunRefundacijaB2B
               || type == InvoiceRequestValidatorType.ObukaRefundacijaB2B || type == InvoiceRequestValidatorType.PrometRefundacijaB2C
               || type == InvoiceRequestValidatorType.PredracunRefundacijaB2C || type == InvoiceRequestValidatorType.ObukaRefundacijaB2C)
            {
                messageId = 24;
            }
            if (type == InvoiceRequestValidatorType.KopijaProdajaB2B || type == InvoiceRequestValidatorType.KopijaProdajaB2C)
            {
                messageId = 25;
            }
            if (type == InvoiceRequestValidatorType.AvansRefundacijaB2B || type == InvoiceRequestValidatorType.AvansRefundacijaB2C)
            {
                messageId = 27;
            }
        }
        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // Only null is rejected, so an empty ReferentDocumentNumber passes as long as the date
            // is set.
            if (!requestParameters.ReferentDocumentDt.HasValue || requestParameters.ReferentDocumentNumber == null)
            {
                return new Errors(string.Format("{0}: {1}",
                               MessagesPrinter.List[16],
                               MessagesPrinter.List[messageId]),
                               ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
