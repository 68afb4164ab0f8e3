/*
 * Maps an item status to its builder: Coupon gets ReceiptItemCoupon, and every other status gets
 * ReceiptItemNone.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    class ReceiptItemStatusFactory
    {
        internal IReceiptItemStatus Create(ReceiptItemStatusType statusType)
        {
            if (statusType == ReceiptItemStatusType.Coupon)
            {
                return new ReceiptItemCoupon();
            }

            return new ReceiptItemNone();
        }
    }
}
