/*
 * Pairs currency codes with integer values: EUR is 1 and RSD is 100.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum RedemptionBorderBottom
    {
        EUR = 1,
        RSD = 100
    }
}
