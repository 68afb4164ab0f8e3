/*
 * Computes a discounted line amount and the unit price derived from it.
 */
namespace Albeno.Pos
{
    internal class DiscountItemAmountCalculator : IItemAmountCalculator
    {
        /// <summary>
        /// Rounds the original amount first, then rounds the discount taken from that rounded
        /// amount. Example with two decimals: 3 × 3.335 = 10.005 → 10.01; 15% gives 1.5015 → 1.50;
        /// result 8.51.
        /// </summary>
        public decimal CalculateAmount(SaleItem sale)
        {
            decimal itemOriginalAmount = decimal.Round(sale.OriginalPrice * sale.Quantity,
                Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals,
                System.MidpointRounding.AwayFromZero);

            decimal amountDiscount = decimal.Round(itemOriginalAmount * sale.DiscountPercent / 100,
                Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals,
                System.MidpointRounding.AwayFromZero);

            return itemOriginalAmount - amountDiscount;
        }

        /// <summary>
        /// Divides without rounding; zero quantity throws DivideByZeroException.
        /// </summary>
        public decimal CalculatePrice(SaleItem sale)
        {
            return CalculateAmount(sale) / sale.Quantity;
        }
    }
}
