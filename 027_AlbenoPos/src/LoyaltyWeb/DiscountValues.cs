/*
 * Holds a price before a redemption, the price after it and the redemption type, all set by the
 * internal constructor and writable afterwards.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    class DiscountValues : IDiscountValues
    {
        internal DiscountValues(decimal priceBefore, decimal price, RedemptionType redemptionType)
        {
            PriceBefore = priceBefore;
            Price = price;
            RedemptionType = redemptionType;
        }

        public decimal PriceBefore { get; set; }

        public decimal Price { get; set; }

        public RedemptionType RedemptionType { get; set; }
    }
}
