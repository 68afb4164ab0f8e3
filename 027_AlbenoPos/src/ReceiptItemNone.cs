/*
 * Coupon builder that builds nothing and always returns null.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    class ReceiptItemNone : IReceiptItemStatus
    {
        public ReceiptItem AddNonItemCoupon(string buffer, string info)
        {
            return null;
        }
    }
}
