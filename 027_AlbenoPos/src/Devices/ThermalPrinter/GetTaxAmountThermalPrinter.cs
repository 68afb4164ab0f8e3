/*
 * Works like GetTaxAmountFiscalizationOnLine, but it rounds the unit tax before multiplying by
 * quantity and rounds the sum to two places. With two configured decimals, 1.00 at 20% × 3 gives
 * 0.17 × 3 = 0.51 here, against 0.50 there.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class GetTaxAmountThermalPrinter : IGetTaxAmount
    {
        #region IGetTaxAmount Members

        public decimal GetTaxAmount(FiscalReceipt receipt, TaxRate rate)
        {
            var amount = 0M;
            foreach (FiscalReceiptItem item in receipt.Items)
            {
                if (item.TaxRateCode == rate.Code)
                {
                    amount += Decimal.Round(item.Price*rate.Rate/(100M + rate.Rate),RoundDecimalsConfiguration.NumberOfDecimals,MidpointRounding.AwayFromZero) * item.Quantity;
                }
            }
            return Decimal.Round(amount, 2);
        }

        #endregion
    }
}
