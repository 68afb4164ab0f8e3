namespace ESIR_API.Fiscals
{
    using System.Collections.Generic;
    using System.Linq;

    using Albeno.Fiscal.Srb;

    /// <summary>
    /// The invoice register control null.
    /// </summary>
    public class InvoiceRegisterControlNull : IInvoiceRegisterControlPreFiscal
    {
        /// <summary>
        /// The control pre fiscal totals.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="payments">
        /// The payments.
        /// </param>
        public Errors ControlPreFiscalTotals(List<InvoiceFiscalizationRequest.Item> items, List<InvoiceFiscalizationRequest.Payment> payments)
        {
            // Like the payment check but with no comparison of the two totals, so any positive
            // payment is accepted.
            decimal totalItems = items.Sum(x => x.totalAmount ?? 0);
            decimal totalPayment = payments.Sum(x => x.amount ?? 0);

            if (totalItems <= 0)
            {
                return new Errors("Total stavki je nula.", ErrorType.ParameterValidation);
            }
            
            if (totalPayment <= 0)
            {
                return new Errors("Total plaćanja je nula.", ErrorType.ParameterValidation);
            }
            
            return null;
        }
    }
}
