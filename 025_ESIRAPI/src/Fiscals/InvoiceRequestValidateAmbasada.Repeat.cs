namespace ESIR_API.Fiscals
{
    using System;
    using System.Linq;

    /// <summary>
    /// The invoice request validate ambasada.
    /// </summary>
    public class InvoiceRequestValidateAmbasada : IInvoiceRequestValidate
    {
        /// <summary>
        /// The request parameters.
        /// </summary>
        private IInvoiceFiscalizationRequestParameters requestParameters;

        /// <summary>
        /// The values buyer id.
        /// </summary>
        private string[] valuesBuyerId;

        /// <summary>
        /// The values buyer cost center id.
        /// </summary>
        private string[] valuesBuyerCostCenterId;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceRequestValidateAmbasada"/> class.
        /// </summary>
        /// <param name="requestParameters">
        /// The request parameters.
        /// </param>
        public InvoiceRequestValidateAmbasada(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            // The buyer id must start with "31:" and the cost center id with "20:" or "21:".
            this.valuesBuyerId = new[] {string.Format("{0}:", 31)};

            this.valuesBuyerCostCenterId = new[]
                    {
                        string.Format("{0}:", 20), string.Format("{0}:", 21)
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

            // Both ids must be present and carry an allowed prefix; any single failure gives the
            // same combined message.
            if ((string.IsNullOrEmpty(this.requestParameters.BuyerId))
                || !this.valuesBuyerId.Any(this.requestParameters.BuyerId.StartsWith) ||
                (string.IsNullOrEmpty(this.requestParameters.BuyerCostCenterId))
                || !this.valuesBuyerCostCenterId.Any(this.requestParameters.BuyerCostCenterId.StartsWith)

                    )
            {
                return new Errors(
                    string.Format(
                        "{0}:{1},{2} ili {3}", 
                        MessagesPrinter.List[16], 
                        MessagesPrinter.List[19], 
                        MessagesPrinter.List[20], 
                        MessagesPrinter.List[21]), 
                    ErrorType.ParameterValidation);
            }


            return null;
        }
    }
}
