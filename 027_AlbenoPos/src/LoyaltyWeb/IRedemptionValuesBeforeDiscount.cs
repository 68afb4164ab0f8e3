/*
 * Settable price, value and discount percentage before redemption, original copies of the price
 * and value, and AcModel and FkAkcija.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    interface IRedemptionValuesBeforeDiscount
    {
        decimal PriceBeforeRedeption { get; set; }
        decimal ValueBeforeRedeption { get; set; }
        decimal DiscountPercentageBeforeRedeption { get; set; }

        int AcModel { get; set; }
        int FkAkcija { get; set; }

        decimal ValueBeforeRedeptionOriginal { get; set; }
        decimal PriceBeforeRedeptionOriginal { get; set; }
    }
}
