/*
 * Carries one candidate redemption: tested unit price, tested line value, line value before
 * redemption and the redemption type, plus a possible flag fixed at construction.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    class RedemptionValuesTester : IRedemptionValuesTester
    {
        internal RedemptionValuesTester(decimal redemptionPriceTester, decimal redemptionValueTester, decimal priceBeforeRedemption, decimal redemptionValueBefore, RedemptionType redemptionType)
        {
            RedemptionPriceTester = redemptionPriceTester;
            RedemptionValueTester = redemptionValueTester;
            // True only when the tested price is below the price before and the tested value is
            // positive; later property changes do not update it.
            IsRedemtionPossible = redemptionPriceTester < priceBeforeRedemption && redemptionValueTester > 0;
            RedemptionValueBefore = redemptionValueBefore;
            RedemptionType = redemptionType;
        }

        public decimal RedemptionPriceTester { get; set; }

        public decimal RedemptionValueTester { get; set; }

        public bool IsRedemtionPossible { get; set; }

        public decimal RedemptionValueBefore { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public IRedemptionValuesBeforeDiscount RedemptionValuesBeforeDiscount { get; set; }

        public RedemptionType RedemptionType { get; set; }

        public decimal DifferenceDiscountAmount 
        {
            get
            {
                // Recomputed on each read: 200 before and a tested value of 170 give 30.
                decimal discountValue = RedemptionValueBefore - decimal.Round(RedemptionValueTester, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);

                return discountValue;
            }
        }
    }
}
