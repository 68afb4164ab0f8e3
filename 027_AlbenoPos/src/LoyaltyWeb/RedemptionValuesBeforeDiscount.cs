/*
 * Holds an item's state before a redemption: unit price, line value and discount percentage,
 * AcModel and FkAkcija, and the original price and value. The internal constructor sets every
 * property, and all of them stay writable.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    class RedemptionValuesBeforeDiscount : IRedemptionValuesBeforeDiscount
    {
        /// <summary>
        /// The last two arguments are the original price and then the original value, the reverse
        /// of the order in which they are assigned.
        /// </summary>
        internal RedemptionValuesBeforeDiscount(decimal priceBeforeRedeption, decimal valueBeforeRedeption, decimal discountPercentageBeforeRedeption, int acModel, int fkAkcija, decimal priceBeforeRedeptionOriginal, decimal valueBeforeRedeptionOriginal)
        {
            PriceBeforeRedeption = priceBeforeRedeption;
            ValueBeforeRedeption = valueBeforeRedeption;
            DiscountPercentageBeforeRedeption = discountPercentageBeforeRedeption;
            AcModel = acModel;
            FkAkcija = fkAkcija;
            ValueBeforeRedeptionOriginal = valueBeforeRedeptionOriginal;
            PriceBeforeRedeptionOriginal = priceBeforeRedeptionOriginal;
        }

        public decimal PriceBeforeRedeption { get; set; }

        public decimal ValueBeforeRedeption { get; set; }

        public decimal DiscountPercentageBeforeRedeption { get; set; }

        public int AcModel { get; set; }

        public int FkAkcija { get; set; }

        public decimal ValueBeforeRedeptionOriginal { get; set; }

        public decimal PriceBeforeRedeptionOriginal { get; set; }
    }
}
