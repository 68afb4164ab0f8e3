/*
 * Ways a value is applied, each with a fixed integer code rather than an ordinal.
 */
namespace Albeno.Pos.Discounts;
internal enum ValueApplicationType
    {
        Percent = 3095,
        DiscountAmount = 3096,
        PriceAmount = 3097,
        RedemptionPrice = 100000,
        RedemptionAmount = 100001,

    }
