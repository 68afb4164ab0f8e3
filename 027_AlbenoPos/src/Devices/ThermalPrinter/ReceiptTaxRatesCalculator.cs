/*
 * Turns a receipt into per-rate summary rows, one for each TaxRate in the collection's enumeration
 * order. It uses the injected tax strategy for the tax and AmountPerTaxRate for the gross amount.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class ReceiptTaxRatesCalculator
    {
        #region Variables

        private readonly ICollection<TaxRate> rates;

        private readonly IGetTaxAmount getTaxAmountCalculator;

        private readonly IAmountPerTaxRate amountPerTaxRate;

        #endregion

        public ReceiptTaxRatesCalculator(ICollection<TaxRate> rates, IGetTaxAmount getTaxAmountCalculator)
        {
            this.rates = rates;
            this.getTaxAmountCalculator = getTaxAmountCalculator;
            amountPerTaxRate = new AmountPerTaxRate();
        }

        public IList<ReceiptTaxRate> Calculate(FiscalReceipt receipt)
        {
            return this.Calculate(receipt, false);
        }

        public IList<ReceiptTaxRate> Calculate(FiscalReceipt receipt, bool zeroValue)
        {
            IList<ReceiptTaxRate> taxRates = new List<ReceiptTaxRate>();
            foreach (TaxRate rate in rates)
            {
                decimal amountTax = getTaxAmountCalculator.GetTaxAmount(receipt, rate);
                decimal amountWithTax = amountPerTaxRate.GetAmountByTax(receipt, rate);
                // Rows whose tax is zero or negative are dropped unless zeroValue is set. The
                // one-argument Calculate therefore leaves out a 0% rate with sold items, and also
                // a rate whose items add up to a refund.
                if (amountTax > 0M || zeroValue)
                {
                    taxRates.Add(new ReceiptTaxRate(rate.Name, rate.Rate, amountTax, amountWithTax));
                }
            }
            return taxRates;
        }
    }
}
