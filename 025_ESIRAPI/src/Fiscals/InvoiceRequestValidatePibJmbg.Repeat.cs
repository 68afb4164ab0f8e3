namespace ESIR_API.Fiscals
{
    using System;
    using System.Linq;

    /// <summary>
    /// The invoice request validate pib jmbg.
    /// </summary>
    public class InvoiceRequestValidatePibJmbg : IInvoiceRequestValidate
    {
        /// <summary>
        /// The request parameters.
        /// </summary>
        private IInvoiceFiscalizationRequestParameters requestParameters;

        /// <summary>
        /// The values.
        /// </summary>
        private string[] values;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceRequestValidatePibJmbg"/> class.
        /// </summary>
        /// <param name="requestParameters">
        /// The request parameters.
        /// </param>
        public InvoiceRequestValidatePibJmbg(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            
            // The buyer id must start with one of these prefixes, "10:" or "11:".
            this.values = new[]
                    {
                        string.Format("{0}:", 10), string.Format("{0}:", 11)
                    };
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

            // An empty or missing buyer id fails before StartsWith is called, which avoids a null
            // dereference.
            if ((string.IsNullOrEmpty(this.requestParameters.BuyerId))
                || !this.values.Any(this.requestParameters.BuyerId.StartsWith))
            {
                return new Errors(
                    string.Format("{0}:{1},{2}", MessagesPrinter.List[16], MessagesPrinter.List[17], MessagesPrinter.List[18]), 
                    ErrorType.ParameterValidation);
            }
            

            return null;
        }
    }
}
