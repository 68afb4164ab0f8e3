/*
 * Computes line amounts and discounted unit prices, rounded to the printer's configured number of
 * decimals, with midpoints rounded away from zero.
 */
using System;

namespace Albeno.Pos {
    class AppliedPriceItemAmountCalculator : IItemAmountCalculator {
        public decimal CalculateAmount(SaleItem sale) {
            return decimal.Round(sale.AppliedPrice * sale.Quantity, Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Example with 2 decimals: OriginalPrice 99.99 and DiscountPercent 15 give factor 0.85 and
        /// 84.9915, which rounds to 84.99. A DiscountPercent of 0 returns OriginalPrice, rounded.
        /// </summary>
        public decimal CalculatePrice(SaleItem sale) {
            decimal factor = 1m - sale.DiscountPercent / 100m;
            return decimal.Round(sale.OriginalPrice * factor, Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
        }
    }
}
