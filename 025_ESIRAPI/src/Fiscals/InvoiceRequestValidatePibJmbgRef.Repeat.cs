namespace ESIR_API.Fiscals
{
    /// <summary>
    /// The invoice request validate pib jmbg ref.
    /// </summary>
    public class InvoiceRequestValidatePibJmbgRef : IInvoiceRequestValidate
    {
        /// <summary>
        /// The request parameters.
        /// </summary>
        private IInvoiceFiscalizationRequestParameters requestParameters;

        /// <summary>
        /// The request pib jmbg.
        /// </summary>
        private IInvoiceRequestValidate requestPibJmbg;

        /// <summary>
        /// The request ref.
        /// </summary>
        private IInvoiceRequestValidate requestRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceRequestValidatePibJmbgRef"/> class.
        /// </summary>
        /// <param name="requestParameters">
        /// The request parameters.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        public InvoiceRequestValidatePibJmbgRef(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            // Runs the buyer id check and then the reference check, returning the first error
            // found.
            this.requestParameters = requestParameters;
            this.requestPibJmbg = new InvoiceRequestValidatePibJmbg(requestParameters);
            this.requestRef = new InvoiceRequestValidateRef(requestParameters, type);
        }

        /// <summary>
        /// The validated.
        /// </summary>
        /// <returns>
        /// The <see cref="Errors"/>.
        /// </returns>
        public Errors Validated()
        {
            if (this.requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            Errors err = this.requestPibJmbg.Validated();
            if (err != null)
            {
                return err;
            }

            err = this.requestRef.Validated();
            if (err != null)
            {
                return err;
            }

            return null; 
        }
    }
}
