/*
 * Picks the on-line receipt item builder from the discount display setting. Amount display and
 * redemption-if-any each have their own builder, and any other value gets the percentage builder;
 * each is given the formatter and culture. Unlike the fiscal factory, there is no discounts-off
 * case here.
 */
using Albeno.Pos.Devices.ThermalPrinter;
using System.Globalization;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemParametersBuilderFactoryOnLine
    {
        public static IRegisterReceiptItemParametersBuilderOnLine Create(FiscalItemDiscountDisplay fiscalItemDiscountDisplay, IFormatter formatter, CultureInfo culture)
        {
            if (fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.DiscountAmount)
            {
                return new RegisterReceiptItemDiscountWithoutPercentageParametersBuilderOnLine(formatter, culture);
            }

            if (fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny)
            {
                return new RegisterReceiptItemDiscountRedemptionIfAnyParametersBuilderOnLine(formatter, culture);
            }

            return new RegisterReceiptItemDiscountParametersBuilderOnLine(formatter, culture);
        }
    }
}
