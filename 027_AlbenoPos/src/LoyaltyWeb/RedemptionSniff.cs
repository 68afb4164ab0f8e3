/*
 * Computes candidate redemption prices for an item line and wraps each in a RedemptionValuesTester
 * with the unit price before redemption and its line total. Every method turns the bottom border
 * enum into a price floor in hundredths, so an enum value of 5 gives 0.05. One method spreads a
 * remaining redemption amount over the quantity, one applies a discount percentage, and one finds
 * the lowest price the floor allows. The first falls back to that same search when the spread
 * would push the unit price below the floor. Line totals are rounded away from zero to the
 * configured decimals.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    class RedemptionSniff
    {
        /// <summary>
        /// Spreads redemptionRemaind over the quantity and subtracts the share from the unit price.
        /// With floor 0.01, price 100, quantity 2 and remaining 30 give a share of 15, a unit price
        /// of 85 and a total of 170. The result then has 200 before, a difference of 30, and counts
        /// as possible.
        /// </summary>
        internal static IRedemptionValuesTester GetRedemptionValuesTester(decimal priceBeforeRedemption, decimal quantity, RedemptionBorderBottom redemptionBorderBottom, decimal redemptionRemaind, RedemptionType redemptionType)
        {
            decimal redemptionBorderBottomValue = 1.0M / 100 * (int)redemptionBorderBottom;

            // ukupna uplata redemptiona
            decimal redemptionBorderCurrentValue = redemptionBorderBottomValue;

            // dodatni popust - jedan artikal
            decimal redemptionValueTester = redemptionBorderBottomValue;

            //ukupna vrednost redemptiona oduzeta od cene
            decimal redemptionPriceTester = 0;

            // A zero quantity throws DivideByZeroException here.
            decimal discountForSingleQuantity = System.Math.Round(redemptionRemaind / quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);

            if((priceBeforeRedemption - discountForSingleQuantity) >= redemptionValueTester /*with original border bottom*/)
            {
                redemptionValueTester = priceBeforeRedemption - discountForSingleQuantity;
                redemptionPriceTester = System.Math.Round(redemptionValueTester * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
            }
            else
            {
                // For a positive floor, the comparison below reduces to i * quantity >= 1. Any
                // quantity of at least 1 stops at i = 1, while 0.25 stops at i = 4, giving four
                // times the floor. If no i up to 100 matches, the unit price stays at the floor
                // and the total at 0, so the result is not possible.
                for (int i = 1; i <= 100; i++)
                {
                    if (redemptionValueTester * i * quantity >= redemptionBorderCurrentValue)
                    {
                        redemptionValueTester = redemptionValueTester * i;
                        redemptionPriceTester = System.Math.Round(redemptionValueTester * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
                        break;
                    }
                }
            }

            // The local unit price goes into the tester's price slot, and the local line total
            // into its value slot.
            return new RedemptionValuesTester(redemptionValueTester, redemptionPriceTester, priceBeforeRedemption, System.Math.Round(priceBeforeRedemption * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero), redemptionType);
        }

        /// <summary>
        /// Applies a percentage to the unit price, which is rounded with the default midpoint rule,
        /// unlike the totals. Price 50 at 20 percent gives 40, or a total of 120 for quantity 3.
        /// </summary>
        internal static IRedemptionValuesTester GetRedemptionValuesByDiscountPercentageTester(decimal priceBeforeRedemption, decimal quantity, decimal redemptionDiscountPercentage, RedemptionBorderBottom redemptionBorderBottom, RedemptionType redemptionType)
        {
            decimal redemptionBorderBottomValue = 1.0M / 100 * (int)redemptionBorderBottom;
            decimal priceBeforeRedemptionTesterFirst = priceBeforeRedemption;
            decimal priceBeforeRedemptionTester = System.Math.Round(priceBeforeRedemption * (1 - redemptionDiscountPercentage / 100), Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals);
            decimal priceBeforeRedemptionFirst = System.Math.Round(priceBeforeRedemptionTesterFirst * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
            decimal priceBeforeRedemptionRedemptiony = System.Math.Round(priceBeforeRedemptionTester * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);

            // Below the floor, the original price and total are restored, so the tester price
            // equals the price before and the result is not possible.
            if(priceBeforeRedemptionRedemptiony < redemptionBorderBottomValue || priceBeforeRedemptionTester < redemptionBorderBottomValue)
            {
                priceBeforeRedemptionTester = priceBeforeRedemption;
                priceBeforeRedemptionRedemptiony = priceBeforeRedemptionFirst;
            }

            return new RedemptionValuesTester(priceBeforeRedemptionTester, priceBeforeRedemptionRedemptiony, priceBeforeRedemption, System.Math.Round(priceBeforeRedemption * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero), redemptionType);
        }

        /// <summary>
        /// Finds the lowest unit price the floor allows for this quantity, using the same search as
        /// the fallback above. Floor 0.01 with quantity 0.5 stops at i = 2, giving a unit price of
        /// 0.02 and a total of 0.01.
        /// </summary>
        internal static IRedemptionValuesTester GetRedemptionMaximumAllowed(decimal priceBeforeRedemption, decimal quantity, RedemptionBorderBottom redemptionBorderBottom, RedemptionType redemptionType)
        {
            decimal redemptionBorderBottomValue = 1.0M / 100 * (int)redemptionBorderBottom;
            decimal redemptionBorderCurrentValue = redemptionBorderBottomValue;
            decimal discountPercentageTester = redemptionBorderBottomValue;
            decimal priceBeforeRedemptionTester = 0;

            for (int i = 1; i <= 100; i++)
            {
                if (discountPercentageTester * i * quantity >= redemptionBorderCurrentValue)
                {
                    discountPercentageTester = discountPercentageTester * i;
                    priceBeforeRedemptionTester = System.Math.Round(discountPercentageTester * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
                    break;
                }
            }

            return new RedemptionValuesTester(discountPercentageTester, priceBeforeRedemptionTester, priceBeforeRedemption, System.Math.Round(priceBeforeRedemption * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero), redemptionType);
        }
    }
}
