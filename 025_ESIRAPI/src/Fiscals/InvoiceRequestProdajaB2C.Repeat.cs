/*
 * Checks a request for a sale to an end buyer before it is fiscalized. Validated returns null when
 * the request passes, or an Errors of type ParameterValidation for the first check that fails. The
 * constructor builds the prefix lists for the buyer id and the buyer cost center id once, and each
 * call tests the stored request against them.
 */
using System.Linq;

namespace ESIR_API.Fiscals
{
    /// <summary>
    /// Validator for Prodaja za potrosnju.
    /// </summary>
    public class InvoiceRequestProdajaB2C : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private string[] valuesBuyerId;
        private string[] valuesBuyerCostCenterId;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requestParameters">Racun</param>
        public InvoiceRequestProdajaB2C(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            // Each entry is a number followed by a colon, so a BuyerId of "35:100" matches, while
            // "350:100" or "35" does not.
            this.valuesBuyerId = new string[]{string.Format("{0}:", 30),
                                              string.Format("{0}:", 32),
                                              string.Format("{0}:", 33),
                                              string.Format("{0}:", 34),
                                              string.Format("{0}:", 35)};
            this.valuesBuyerCostCenterId = new string[]{string.Format("{0}:", 10),
                                                        string.Format("{0}:", 11)};
        }

        /// <summary>
        /// Validation
        /// </summary>
        /// <returns>Greska</returns>
        public Errors Validated()
        {
            if (this.requestParameters == null)
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);

            // All four conditions share one error message, and a null or empty id short-circuits
            // before StartsWith is called on it.
            if (string.IsNullOrEmpty(this.requestParameters.BuyerId) || 
                (!this.valuesBuyerId.Any(this.requestParameters.BuyerId.StartsWith)) ||
                string.IsNullOrEmpty(this.requestParameters.BuyerCostCenterId) ||
                !this.valuesBuyerCostCenterId.Any(this.requestParameters.BuyerCostCenterId.StartsWith))
            {
                return new Errors(string.Format("{0}:{1},{2} ili {3}", MessagesPrinter.List[16],
                    MessagesPrinter.List[17], MessagesPrinter.List[29],
                    MessagesPrinter.List[30]), ErrorType.ParameterValidation);
            }
            return null;
        }
    }
}
