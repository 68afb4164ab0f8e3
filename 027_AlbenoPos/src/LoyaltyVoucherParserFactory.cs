/*
 * Picks a voucher parser by voucher type. The one-argument overload uses
 * LoyaltyVoucherType.Default.
 */
namespace Albeno.Pos
{
    class LoyaltyVoucherParserFactory
    {
        public static ILoyaltyVoucherParser Create(string input)
        {
            return Create(input, LoyaltyVoucherType.Default);
        }

        public static ILoyaltyVoucherParser Create(string input, LoyaltyVoucherType type)
        {
            if (type == LoyaltyVoucherType.Super)
                return new LongLoyaltyVoucherParser('6');
            if (type == LoyaltyVoucherType.OnLineVoucher)
                return new OnLineVoucherParser('1');
            if (type == LoyaltyVoucherType.ExternalOnLine)
                return new ExternalOnLineVoucherParser();
            // Default, and any type not matched above, gets the long parser with '1'. Super gets
            // the same parser with '6' instead.
            return new LongLoyaltyVoucherParser('1');
        }
    }
}
