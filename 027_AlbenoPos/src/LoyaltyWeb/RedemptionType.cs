/*
 * Gives redemption kinds numeric ids: the bonus is 59 and cash back is 60.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum RedemptionType
    {
        RedemptionCashBack = 60,
        RedemptionBonus = 59
    }
}
