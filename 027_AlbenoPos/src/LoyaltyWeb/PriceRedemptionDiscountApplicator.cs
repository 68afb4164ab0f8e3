/*
 * Applies a redemption that sets a new unit price on a draft item. If the item's discount log is
 * still empty, it first logs the discounts already on the item. That is either two entries
 * splitting the drop at the stored pre-redemption price, or the item's current discount when its
 * fiscal price differs from its fiscal original price. It then overwrites the item's discount
 * fields with the redemption and logs the item again. The return value is item.Price minus the new
 * price.
 */
using Albeno.Pos.Discounts;
using System;

namespace Albeno.Pos.LoyaltyWeb
{
    class PriceRedemptionDiscountApplicator : IDiscountApplicator
    {
        public decimal Apply(DraftItem item, int discountOrigin, int discountId, decimal discountValue, bool allowDiscountOnRegularDiscount)
        {
            // Captured before any change, this is both the base of the redemption percentage and
            // the price logged against the redemption entry.
            decimal priceBeforeRedemption = item.Fiscal.Price;

            // Earlier discounts are logged only while the log is empty, so a later redemption on
            // the same item adds just its own entry.
            if (item.DraftItemDiscountLog.Count == 0)
            {
                decimal redemptionDiscountPercentage = item.ProcPopustaPreTip4;

                if(redemptionDiscountPercentage > 0)
                {
                    decimal redemptionOriginalPrice = item.OriginalPrice;
                    decimal redemptionPriceBeforeRedemption = item.CenaPreTip4;

                    // Copies are taken while item still holds its pre-redemption values, so both
                    // entries describe the earlier discounts, not the redemption.
                    DraftItem forSpecialPurpose = item.Copy();
                    forSpecialPurpose.OriginOff = 11;
                    forSpecialPurpose.DiscountId = (int)item.FkAkcijaModel11_PreTip4;
                    forSpecialPurpose.Off = redemptionDiscountPercentage;
                    forSpecialPurpose.OriginalPrice = redemptionOriginalPrice;
                    forSpecialPurpose.Fiscal.Price = redemptionPriceBeforeRedemption;
                    forSpecialPurpose.Fiscal.OriginalPrice = redemptionOriginalPrice;
                    forSpecialPurpose.DiscountPercent = redemptionDiscountPercentage;
                    forSpecialPurpose.Fiscal.DiscountPercent = redemptionDiscountPercentage;

                    // First entry: the drop from OriginalPrice to CenaPreTip4, recorded under
                    // origin 11.
                    item.AddDaftItemDiscountLog(forSpecialPurpose, redemptionOriginalPrice, string.Empty);

                    // don't move to own method because both are depended to each other
                    decimal discountPercentageFromIQ = Decimal.Round((100 - item.Fiscal.Price * 100 / redemptionPriceBeforeRedemption), Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);

                    // Second entry: the drop from CenaPreTip4 to the current fiscal price. For
                    // example, 100 to 80 gives 20 percent, and a zero CenaPreTip4 throws
                    // DivideByZeroException in the computation above.
                    forSpecialPurpose = item.Copy();
                    forSpecialPurpose.OriginOff = item.OriginOff; 
                    forSpecialPurpose.Off = discountPercentageFromIQ;
                    forSpecialPurpose.OriginalPrice = redemptionPriceBeforeRedemption;
                    forSpecialPurpose.Fiscal.Price = item.Fiscal.Price;
                    forSpecialPurpose.Fiscal.OriginalPrice = redemptionPriceBeforeRedemption;
                    forSpecialPurpose.DiscountPercent = discountPercentageFromIQ;
                    forSpecialPurpose.Fiscal.DiscountPercent = discountPercentageFromIQ;
                    forSpecialPurpose.AdditionalData = item.BarcodeOriginal;

                    item.AddDaftItemDiscountLog(forSpecialPurpose, redemptionPriceBeforeRedemption, string.Empty);
                }
                else if(item.Fiscal.OriginalPrice != item.Fiscal.Price)
                {
                    item.AddDaftItemDiscountLog(item, item.Fiscal.OriginalPrice, item.AdditionalData);
                }
            }

            item.PersistDiscount = true;
            item.OriginOff = discountOrigin;
            item.DiscountId = discountId;
            // Here discountValue is the new unit price, not an amount: a price before of 200 and a
            // value of 150 give 25 percent. A zero price before throws DivideByZeroException.
            decimal discountPercent = (100 * (priceBeforeRedemption - discountValue) / priceBeforeRedemption);
            item.DiscountPercent = discountPercent;
            item.Off = discountPercent;
            item.Fiscal.DiscountPercent = discountPercent;
            item.Fiscal.Price = discountValue;
            // Logged after the fields are overwritten, so this entry carries the redemption
            // percentage against priceBeforeRedemption.
            item.AddDaftItemDiscountLog(item, priceBeforeRedemption, item.AdditionalData);

            // The reduction is measured from item.Price, not from the fiscal price: with 200 and a
            // new price of 150 it returns 50.
            return item.Price - discountValue;
        }
    }
}
