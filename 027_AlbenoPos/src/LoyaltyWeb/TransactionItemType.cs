/*
 * Numbers transaction item kinds. Values 1 through 11 run consecutively, while the cash and
 * percentage coupon savings jump to 20 and 22.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum TransactionItemType
    {
        Basic = 1,
        DiscountBasic = 2,
        Additional = 3,
        Reclamation = 4,
        DiscountMpcPrice = 5,
        Redemption = 6,
        Transfer = 7,
        Item = 8,
        SaveByCoupon = 9,
        SaveByRest = 10,

        CAT = 11,
        SaveByCashCoupon = 20,
        SaveByPercentageCoupon = 22
    }
}
