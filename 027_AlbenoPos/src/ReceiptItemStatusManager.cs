/*
 * Static status checks for receipt items.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    class ReceiptItemStatusManager
    {
        /// <summary>
        /// Any status other than Item, including Coupon, counts as skippable.
        /// </summary>
        internal static bool SkipReceiptItem(ReceiptItem item)
        {
            if (item.ItemStatusType != ReceiptItemStatusType.Item)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the item's status equals the given type exactly.
        /// </summary>
        internal static bool CheckReceiptItemStatusType(ReceiptItem item, ReceiptItemStatusType statusType)
        {
            if (item.ItemStatusType == statusType)
            {
                return true;
            }

            return false;
        }
    }
}
