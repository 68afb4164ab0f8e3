/*
 * Validates a B2C sale request by requiring both a buyer ID and a buyer cost-center ID, each
 * beginning with one of a fixed set of colon-terminated numeric prefixes built in the constructor.
 * Validated returns null on success, message 15 when the parameters are null, or one combined
 * ParameterValidation error for any ID problem.
 */
using System.Linq;
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestProdajaB2C : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private string[] valuesBuyerId;
        private string[] valuesBuyerCostCenterId;
        public InvoiceRequestProdajaB2C(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            // Buyer IDs must start with "30:", "32:", "33:", "34:" or "35:"; the trailing colon
            // keeps "300:..." from matching "30:".
            valuesBuyerId = new string[]
            {   string.Format("{0}:",30),
                string.Format("{0}:",32),
                string.Format("{0}:",33),
                string.Format("{0}:",34),
                string.Format("{0}:",35)
            };
            // Cost-center IDs must start with "10:" or "11:".
            valuesBuyerCostCenterId = new string[]
            {
                string.Format("{0}:",10),
                string.Format("{0}:",11)
            };
        }
        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // The null/empty test comes before StartsWith on each ID, so StartsWith is never
            // called on null, and any of the four failures yields the same message.
            if (string.IsNullOrEmpty(requestParameters.BuyerId) || !valuesBuyerId.Any(requestParameters.BuyerId.StartsWith)
                || string.IsNullOrEmpty(requestParameters.BuyerCostCenterId) || !valuesBuyerCostCenterId.Any(requestParameters.BuyerCostCenterId.StartsWith))
            {
                return new Errors(string.Format("{0}:{1},{2} ili {3}",
                               MessagesPrinter.List[16],
                               MessagesPrinter.List[17],
                               MessagesPrinter.List[29],
                               MessagesPrinter.List[30]),
                               ErrorType.ParameterValidation);
            }

            return null;
        }
    }
}
