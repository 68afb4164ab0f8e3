/*
 * Chooses the fiscal item command builder and the amount calculator based on whether discounts are
 * used. With discounts on, the display setting picks one of three builders: the amount builder,
 * the redemption-if-any builder, or, for any other value, the percentage-style builder. With
 * discounts off, the display setting is ignored and the plain builder is returned.
 */
using Albeno.Pos.Fiscal.Hubie;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemParametersBuilderFactory
    {
        public static IRegisterReceiptItemParametersBuilder Create(bool useDiscount, FiscalItemDiscountDisplay fiscalItemDiscountDisplay)
        { 
            if (useDiscount)
            {
                if (fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.DiscountAmount)
                {
                    return new RegisterReceiptItemDiscountWithoutPercentageParametersBuilder();
                }

                if (fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny)
                {
                    return new RegisterReceiptItemDiscountRedemptionIfAnyParametersBuilder();
                }

                return new RegisterReceiptItemDiscountParametersBuilder();
            }

            return new RegisterReceiptItemParametersBuilder();
        }

        public static IItemAmountCalculator CreateCalculator(bool useDiscount)
        {
            if (useDiscount)
            {
                return new DiscountItemAmountCalculator();
            }

            return new AppliedPriceItemAmountCalculator();
        } 
    }
}
