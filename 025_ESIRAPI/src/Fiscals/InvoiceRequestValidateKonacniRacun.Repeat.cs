namespace ESIR_API.Fiscals
{
    /// <summary>
    /// The invoice request validate konacni racun.
    /// </summary>
    public class InvoiceRequestValidateKonacniRacun : IInvoiceRequestValidate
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
        /// The type.
        /// </summary>
        private InvoiceRequestValidatorType type;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceRequestValidateKonacniRacun"/> class.
        /// </summary>
        /// <param name="requestParameters">
        /// The request parameters.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        public InvoiceRequestValidateKonacniRacun(IInvoiceFiscalizationRequestParameters requestParameters, InvoiceRequestValidatorType type)
        {
            this.requestParameters = requestParameters;
            this.requestPibJmbg = new InvoiceRequestValidatePibJmbg(requestParameters);
            this.type = type;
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

            // The B2C final invoice skips the buyer id check, while the reference check always
            // runs.
            Errors err = this.type == InvoiceRequestValidatorType.PrometProdajaKonacniRacunB2C
                         ?
                             null
                         : this.requestPibJmbg.Validated();
            if (err != null)
            {
                return err;
            }

            err = this.requestRef.Validated();
            if (err != null)
            {
                return err;
            }

            // Both the advance paid and the VAT in advance must be present and above zero; a zero
            // or null in either one fails.
            if (!(this.requestParameters.PayedInAdvanced != null && this.requestParameters.PayedInAdvanced > 0
                && this.requestParameters.VatInAdvanced != null && this.requestParameters.VatInAdvanced > 0))
            {
                return new Errors(string.Format("{0}: {1}", MessagesPrinter.List[16], MessagesPrinter.List[23]), ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
