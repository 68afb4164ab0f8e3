/*
 * Decides whether a line still at its original price after a loyalty discount may take further
 * discounts. Each overload returns true only when the host setting
 * AllowDiscountModifiersEqualPrice is on, the line's action model is LoyaltyDiscount and its
 * fiscal price equals its fiscal original price. The overloads read these fields from draft items,
 * receipt items or receipt records.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    class DiscountExceptionManager
    {
        /// <summary>
        /// Testiranje akcijskog modela 11
        /// </summary>
        internal static bool AllowDiscountOnRegularDiscountZeroPercent(DraftItem item)
        {
            // Passes a log that records nothing, so this overload only answers.
            return AllowDiscountOnRegularDiscountZeroPercent(item, new DaftItemDiscountLogNone());
        }
        
        internal static bool AllowDiscountOnRegularDiscountZeroPercent(DraftItem item, IDaftItemDiscountLog discountLog)
        {
            if (Host.AllowDiscountModifiersEqualPrice)
            {
                if (item.OriginOff == (int)DiscountType.LoyaltyDiscount)
                {
                    if (item.Fiscal.Price == item.Fiscal.OriginalPrice)
                    {
                        // The log entry is written only on the true path, before returning.
                        discountLog.Add();
                        return true;
                    }
                }
            }
            return false;
        }

        internal static bool AllowDiscountOnRegularDiscountZeroPercent(ReceiptItem item)
        {
            if (Host.AllowDiscountModifiersEqualPrice)
            {
                if (item.Record.AcModel == (int)DiscountType.LoyaltyDiscount)
                {
                    if (item.Fiscal.Price == item.Fiscal.OriginalPrice)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static bool AllowDiscountOnRegularDiscountZeroPercent(ReceiptRecord item)
        {
            if (Host.AllowDiscountModifiersEqualPrice)
            {
                if (item.AcModel == (int)DiscountType.LoyaltyDiscount)
                {
                    if (item.Fiscal.Price == item.Fiscal.OriginalPrice)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
