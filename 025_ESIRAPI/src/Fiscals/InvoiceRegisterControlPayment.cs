/*
 * Pre-fiscal totals check that rejects non-positive item or payment sums, then also rejects
 * payments that fall short of the items total, reporting the unpaid rest in the error text.
 */
using Albeno.Fiscal.Srb;
using System.Collections.Generic;
using System.Linq;
namespace ESIR_API.Fiscals
{
    public class InvoiceRegisterControlPayment : IInvoiceRegisterControlPreFiscal
    {
        public Errors ControlPreFiscalTotals(List<InvoiceFiscalizationRequest.Item> items, List<InvoiceFiscalizationRequest.Payment> payments)
        {
            var itemsTotalAmount = items.Sum(x => x.totalAmount ?? 0);
            var paymentsTotalAmount = payments.Sum(x => x.amount ?? 0);
            // Rest is items minus payments: items 100 + 50 = 150 with payments 120 gives 30, which
            // fails below and is shown as "30.00"; overpayment gives a negative rest and passes.
            var paymentTotalRest = itemsTotalAmount - paymentsTotalAmount;

            if (itemsTotalAmount <= 0)
                return new Errors("Total stavki je nula.", ErrorType.ParameterValidation);

            if (paymentsTotalAmount <= 0)
                return new Errors("Total plaćanja je nula.", ErrorType.ParameterValidation);

            if (paymentTotalRest > 0)
                return new Errors(string.Format("Preostali iznos za plaćanje: {0}", paymentTotalRest.ToString("0.00", Configurator.Digits.Local)), ErrorType.ParameterValidation);

            return null;
        }
    }
}
