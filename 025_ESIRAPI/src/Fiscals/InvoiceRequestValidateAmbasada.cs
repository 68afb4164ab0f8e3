/*
 * Validates a request by requiring a buyer ID beginning with "31:" and a buyer cost-center ID
 * beginning with "20:" or "21:". Any mismatch or empty value gives one ParameterValidation error
 * built from messages 16, 19, 20 and 21; null means valid.
 */
using System.Linq;
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidateAmbasada : IInvoiceRequestValidate
    {
        private IInvoiceFiscalizationRequestParameters requestParameters;
        private string[] valuesBuyerId;
        private string[] valuesBuyerCostCenterId;
        public InvoiceRequestValidateAmbasada(IInvoiceFiscalizationRequestParameters requestParameters)
        {
            this.requestParameters = requestParameters;
            valuesBuyerId = new string[] { string.Format("{0}:", 31) };
            valuesBuyerCostCenterId = new string[] { string.Format("{0}:", 20), string.Format("{0}:", 21) };
        }
        public Errors Validated()
        {
            if (requestParameters == null)
            {
                return new Errors(MessagesPrinter.List[15], ErrorType.ParameterValidation);
            }

            // Example: BuyerId "31:X" with cost center "10:Y" fails because the cost center
            // matches neither allowed prefix, even though the buyer ID is correct.
            if (string.IsNullOrEmpty(requestParameters.BuyerId) || !valuesBuyerId.Any(requestParameters.BuyerId.StartsWith)
                || string.IsNullOrEmpty(requestParameters.BuyerCostCenterId) || !valuesBuyerCostCenterId.Any(requestParameters.BuyerCostCenterId.StartsWith))
            {
                return new Errors(string.Format("{0}:{1},{2} ili {3}",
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
