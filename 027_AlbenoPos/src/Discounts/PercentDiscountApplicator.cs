/*
 * Applies a percent discount to one draft line and returns the amount taken off one unit. Lines
 * with a forced discount or an online-price origin are left unchanged and yield 0. Lines with a
 * loyalty-card discount get the same treatment unless the caller allows stacking. Otherwise the
 * line is stamped with the origin, id and percent. Its fiscal price is cut from the original
 * price, or from the current price when stacking on a regular discount applies.
 */
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
    internal class PercentDiscountApplicator : IDiscountApplicator
    {
        #region IDiscountApplicator Members

        public decimal Apply(DraftItem item, int discountOrigin, int discountId, decimal discountValue, bool allowDiscountOnRegularDiscount)
        {
            // Stacking applies when the caller allows it and the line's OriginOff is 11. The
            // DiscountExceptionManager test can also enable it on its own, whatever the flag says.
            bool allowRegularDiscount = (allowDiscountOnRegularDiscount 
                    && item.OriginOff == 11) 
                || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);

            if (item.ForcedDiscountApplied)
            {
                return 0;
            }

            if (item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice)
            {
                return 0;
            }

            if (item.LoyaltyCardNumberDiscountApplied && !allowDiscountOnRegularDiscount)
            {
                return 0;
            }

            if (allowRegularDiscount)
            { 
               item.AddDaftItemDiscountLog(item, item.OriginalPrice, item.AdditionalData);
            }

            item.PersistDiscount = true;
            item.OriginOff = discountOrigin;
            item.DiscountId = discountId;
            item.DiscountPercent = discountValue;
            item.Off = discountValue;
            item.Fiscal.DiscountPercent = discountValue;
            item.Fiscal.Price = decimal.Round(item.OriginalPrice * (1 - discountValue / 100), 2);
            if (allowRegularDiscount)
            {
                //Effect of regular discount calc in Fiscal.Price and on Off;
                //and additional discount discount applied on price after regular discount.
                item.Fiscal.Price = decimal.Round(item.Price * (1 - discountValue / 100), 2);
                var newDp = 0m;
                try
                {
                    newDp = 100 - (item.Fiscal.Price * 100) / item.OriginalPrice;
                    if (newDp > 0) { item.Off = newDp; item.Fiscal.DiscountPercent = newDp; }
                }
                catch { }
                item.AddDaftItemDiscountLog(item, item.Price, item.AdditionalData);
                return item.Price - item.Fiscal.Price;
            }
            // Without stacking: OriginalPrice 100 at 5% gives a fiscal price of 95 and returns 5.
            // decimal.Round rounds midpoints to even.
            return item.OriginalPrice - item.Fiscal.Price;
        }

        #endregion
    }
}
