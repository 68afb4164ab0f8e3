/*
 * Sums the tax contained in gross prices for every item with the given rate code. For each item it
 * computes price × rate / (100 + rate) × quantity and rounds that product away from zero to the
 * configured decimals. For example, 12.10 at 21% × 3 gives 6.30.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class GetTaxAmountFiscalizationOnLine : IGetTaxAmount
    {
        #region IGetTaxAmount Members

        public decimal GetTaxAmount(FiscalReceipt receipt, TaxRate rate)
        {
            decimal amount = 0M;
            foreach (FiscalReceiptItem item in receipt.Items)
            {
                if (item.TaxRateCode == rate.Code)
                {
                    amount += Decimal.Round(
                        (item.Price*rate.Rate/(100M + rate.Rate))*item.Quantity,
                        RoundDecimalsConfiguration.NumberOfDecimals,
                        MidpointRounding.AwayFromZero);
                }
            }
            return Decimal.Round(amount, RoundDecimalsConfiguration.NumberOfDecimals);
        }

        #endregion
    }
}
