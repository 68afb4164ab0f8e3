/*
 * Settable PriceBefore and Price values together with a RedemptionType.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    interface IDiscountValues
    {
        decimal PriceBefore { get; set; }
        decimal Price { get; set; }
        RedemptionType RedemptionType { get; set; }
    }
}
