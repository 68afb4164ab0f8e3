/*
 * Computes one draft item's unit price and line amount without VAT, from its fiscal gross price,
 * tax percentage and count. Each value is rounded to the thermal printer's configured decimals,
 * with midpoints away from zero. Calculate must run before the properties are read; until then
 * they return zero.
 */
using System;

namespace Albeno.Pos.SCO
{
    internal class DraftItemTaxHelper
    {
        private decimal priceVatExcl;
        private decimal amountVatExcl;

        private static readonly decimal Jedan = 1.0000M;
        private static readonly decimal Sto = 100.0000M;

        internal void Calculate(DraftItem tradeItem)
        {
            decimal vat = tradeItem.TaxPercentage;
            decimal rebate = 0;
            decimal price = tradeItem.Fiscal.Price;

            // With rebate fixed at 0, a price of 120 at 20% gives 120 / (1.20 × 1) = 100.
            this.priceVatExcl = decimal.Round(
                price / ((Jedan + (vat / Sto)) * (Jedan - (rebate / Sto))),
                Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals,
                MidpointRounding.AwayFromZero);

            this.amountVatExcl = decimal.Round(
                this.priceVatExcl * tradeItem.Count,
                Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals,
                MidpointRounding.AwayFromZero);
        }

        internal decimal PriceVatExcl
        { get { return this.priceVatExcl; } }

        internal decimal AmountVatExcl
        { get { return this.amountVatExcl; } }
    }
}
