/*
 * Requires a reference document on the request, both its date and its number. The constructor maps
 * the invoice type to a message index, which Validated uses to name the missing reference in its
 * error text. Types outside the four groups leave the index at 0.
 */
namespace ESIR_API.Fiscals
{
    /// <summary>
    /// The invoice request validate ref.
    /// </summary>
    public class InvoiceRequestValidateRef : IInvoiceRequestValidate
    {
        /// <summary>
        /// The request parameters.
        /// </summary>
        private IInvoiceFiscalizationRequestParameters requestParameters;
       
        /// <summary>
        /// The message id.
        /// </summary>
        private int messageId;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceRequestValidateRef"/> class.
        /// </summary>
        /// <param name="requestParameters">
        /// The request parameters.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        public InvoiceRequestValidateRef(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;

            // The four groups of types are disjoint, so at most one assignment applies.
            if (type == InvoiceRequestValidatorType.PrometProdajaKonacniRacunB2B || 
                type == InvoiceRequestValidatorType.PrometProdajaKonacniRacunB2C)
            {
                // Final-invoice sale types use message 22.
                this.messageId = 22; 
            }

            if (type == InvoiceRequestValidatorType.PrometRefundacijaB2B || 
                type == InvoiceRequestValidatorType.PredracunRefundacijaB2B ||
                type == InvoiceRequestValidatorType.ObukaRefundacijaB2B ||
                type == InvoiceRequestValidatorType.PrometRefundacijaB2C ||
                type == InvoiceRequestValidatorType.PredracunRefundacijaB2C ||
                type == InvoiceRequestValidatorType.ObukaRefundacijaB2C)
            {
                // Refund types for normal, pro forma and training invoices, both B2B and B2C, use
                // message 24.
                this.messageId = 24;
            }
            
            if (type == InvoiceRequestValidatorType.KopijaProdajaB2B ||
                type == InvoiceRequestValidatorType.KopijaProdajaB2C)
            {
                // Copy sale types use message 25.
                this.messageId = 25;
            }

            if (type == InvoiceRequestValidatorType.AvansRefundacijaB2B ||
                type == InvoiceRequestValidatorType.AvansRefundacijaB2C)
            {
                // Advance refund types use message 27.
                this.messageId = 27;
            }
               
	        
        }

        /// <summary>
        /// The validated.
        /// </summary>
        /// <returns>
        /// The <see cref="Errors"/>.
        /// </returns>
        public Errors Validated()
        {
            // Null parameters give message 15, the same check the other validators make.
            if (this.requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // Only null is checked for the number, so an empty string passes; the date must have a
            // value.
            if ((!this.requestParameters.ReferentDocumentDt.HasValue)
                || (this.requestParameters.ReferentDocumentNumber == null))
            {
                // For a KopijaProdajaB2C request with no referent date, the text is List[16]
                // followed by ": " and List[25].
                return new Errors(
                    string.Format("{0}: {1}", MessagesPrinter.List[16], MessagesPrinter.List[this.messageId]), 
                    ErrorType.ParameterValidation);
            }
            

           

            // Null means the reference is complete.
            return null;
        }
    }
}
