/*
 * Pre-fiscal totals check that only requires the summed item amounts and the summed payment
 * amounts each to be positive, without comparing them to each other. It returns null when both
 * pass, otherwise a ParameterValidation error for the first failing total.
 */
using Albeno.Fiscal.Srb;
using System.Collections.Generic;
using System.Linq;
namespace ESIR_API.Fiscals
{
    public class InvoiceRegisterControlNull : IInvoiceRegisterControlPreFiscal
    {
        public Errors ControlPreFiscalTotals(List<InvoiceFiscalizationRequest.Item> items, List<InvoiceFiscalizationRequest.Payment> payments)
        {
            // Null amounts count as zero, so items whose amounts are all null sum to 0 and fail
            // the first check.
            var itemsTotalAmount = items.Sum(x => x.totalAmount ?? 0);
            var paymentsTotalAmount = payments.Sum(x => x.amount ?? 0);

            if (itemsTotalAmount <= 0)
                return new Errors("Total stavki je nula.", ErrorType.ParameterValidation);

            if (paymentsTotalAmount <= 0)
                return new Errors("Total plaćanja je nula.", ErrorType.ParameterValidation);

            return null;
        }
    }
}
