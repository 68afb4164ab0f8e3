namespace ESIR_API.Fiscals
{
    /// <summary>
    /// The invoice request validate avans.
    /// </summary>
    public class InvoiceRequestValidateAvans : IInvoiceRequestValidate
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
        /// Initializes a new instance of the <see cref="InvoiceRequestValidateAvans"/> class.
        /// </summary>
        /// <param name="requestParameters">
        /// The request parameters.
        /// </param>
        public InvoiceRequestValidateAvans(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            this.requestPibJmbg = new InvoiceRequestValidatePibJmbg(requestParameters);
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

            // The buyer id is checked before the issue date, so only the first failure is
            // reported.
            Errors err = this.requestPibJmbg.Validated();
            if (err != null)
            {
                return err;
            }

            if (!this.requestParameters.DateAndTimeOfIssue.HasValue)
            {
                return new Errors(
                    string.Format("{0}:{1}", MessagesPrinter.List[16], MessagesPrinter.List[26]), ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
