/*
 * Adds up the gross amount of every receipt item whose TaxRateCode equals the rate's Code,
 * rounding each price times quantity away from zero to the configured decimals.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class AmountPerTaxRate : IAmountPerTaxRate
    {
        #region IAmountPerTaxRate Members
        public decimal GetAmountByTax(FiscalReceipt receipt, TaxRate rate)
        {
            var amount = 0M;
            foreach (FiscalReceiptItem item in receipt.Items)
            {
                if (item.TaxRateCode == rate.Code)
                {
                    amount += Decimal.Round(item.Price * item.Quantity,RoundDecimalsConfiguration.NumberOfDecimals,MidpointRounding.AwayFromZero);
                }
            }
            // This final round uses Decimal.Round's default banker's rounding.
            return Decimal.Round(amount, RoundDecimalsConfiguration.NumberOfDecimals);
        }

        #endregion
    }

}
