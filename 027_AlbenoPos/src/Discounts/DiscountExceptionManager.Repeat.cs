/*
 * Decides whether an item whose origin value is 11 and whose fiscal price equals its original
 * price may still take a discount, which is allowed only when the host's
 * AllowDiscountModifiersEqualPrice is on. The overloads cover draft items, receipt items and
 * receipt records, and the draft overload can record the exception in a log.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    class DiscountExceptionManager
    {
        internal static bool AllowDiscountOnRegularDiscountZeroPercent(DraftItem item)
        {
            return AllowDiscountOnRegularDiscountZeroPercent(item, new DaftItemDiscountLogNone());
        }

        internal static bool AllowDiscountOnRegularDiscountZeroPercent(DraftItem item, IDaftItemDiscountLog discountLog)
        {
            if (Host.AllowDiscountModifiersEqualPrice
                && item.OriginOff == 11
                && item.Fiscal.Price == item.Fiscal.OriginalPrice)
            {
                // The log entry is written only when the exception is granted.
                discountLog.Add();

                return true;
            }

            return false;
        }

        internal static bool AllowDiscountOnRegularDiscountZeroPercent(ReceiptItem item)
        {
            if (Host.AllowDiscountModifiersEqualPrice
                && item.Record.AcModel == 11
                && item.Fiscal.Price == item.Fiscal.OriginalPrice)
            {
                return true;
            }

            return false;
        }

        internal static bool AllowDiscountOnRegularDiscountZeroPercent(ReceiptRecord item)
        {
            if (Host.AllowDiscountModifiersEqualPrice
                && item.AcModel == 11
                && item.Fiscal.Price == item.Fiscal.OriginalPrice)
            {
                return true;
            }

            return false;
        }
    }
}
