/*
 * Checks a receipt's totals before fiscalization. Null item totals and null payment amounts count
 * as 0, a sum of zero or less on either side is rejected, and payments lower than the item total
 * are rejected with the remaining amount. Overpayment passes, e.g. items 100 with payment 120
 * gives diff -20 and a null result.
 */
namespace ESIR_API.Fiscals
{
    using System.Collections.Generic;
    using System.Linq;

    using Albeno.Fiscal.Srb;

    using CultureInfo = System.Globalization.CultureInfo;

    /// <summary>
    /// The invoice register control payment.
    /// </summary>
    public class InvoiceRegisterControlPayment : IInvoiceRegisterControlPreFiscal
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
            decimal totalItems = items.Sum(x => x.totalAmount ?? 0);
            decimal totalPayment = payments.Sum(x => x.amount ?? 0);
            // Positive diff means underpayment, e.g. items 100.00 and payment 80.00 give 20.00,
            // shown with two decimals in the Configurator.Digits.Local format.
            decimal diff = totalItems - totalPayment;

            if (totalItems <= 0)
            {
                return new Errors("Total stavki je nula.", ErrorType.ParameterValidation);
            }

            if (totalPayment <= 0)
            {
                return new Errors("Total plaćanja je nula.", ErrorType.ParameterValidation);
            }

            // Runs only after both totals are known to be positive.
            if (diff > 0)
            {
                return new Errors(string.Format("Preostali iznos za plaćanje: {0}", diff.ToString("0.00", Configurator.Digits.Local)), ErrorType.ParameterValidation);
            }
            return null;
        }
    }
}
