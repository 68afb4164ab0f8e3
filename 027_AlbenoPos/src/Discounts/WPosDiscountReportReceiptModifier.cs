/*
 * Records a fixed reference price as a draft line's original price and derives a discount
 * percentage from it. Only ModifyDraft acts, on each line whose FixedPriceDiscount is positive and
 * differs from the fiscal price. It sets the reference on the line and its fiscal record, persists
 * the discount with OriginOff 55, and computes 100 × (original − price) / original. A reference of
 * 10.00 with a price of 7.50 gives 25, and 5.00 with 6.00 gives −20.
 */
namespace Albeno.Pos.Discounts
{
    class WPosDiscountReportReceiptModifier : IReceiptModifier
    {
        public DiscountType Discount
        {
            get { return DiscountType.WposDicountOnFiscal; }
        }

        public void Modify()
        { }

        public void Reverse()
        { }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        { }

        public void ReverseReceipt(Receipt receipt)
        { }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            foreach (var draftItem in draft.Items)
            {
                if (draftItem.Fiscal.FixedPriceDiscount > 0 && draftItem.Fiscal.FixedPriceDiscount != draftItem.Fiscal.Price)
                {
                    draftItem.OriginalPrice = draftItem.Fiscal.FixedPriceDiscount;
                    draftItem.Fiscal.OriginalPrice = draftItem.Fiscal.FixedPriceDiscount;
                    draftItem.PersistDiscount = true;
                    draftItem.OriginOff = 55;
                    draftItem.DiscountPercent = 100 * (draftItem.OriginalPrice - draftItem.Fiscal.Price) / draftItem.OriginalPrice;
                    draftItem.Off = 100 * (draftItem.OriginalPrice - draftItem.Fiscal.Price) / draftItem.OriginalPrice;
                    draftItem.Fiscal.DiscountPercent = 100 * (draftItem.OriginalPrice - draftItem.Fiscal.Price) / draftItem.OriginalPrice;
                }
            }
        }
    }
}
