/*
 * Applies a discount type with best-before scales items to one receipt item, and accepts a whole
 * receipt item collection, with Errors as the outcome. StringsID exposes an integer strings id.
 */
using System.Collections.Generic;
using Albeno.Pos;
using Albeno.Pos.Discounts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    internal interface IDiscountManualModifier
    {
        void Apply(ReceiptItem reciepetItem, List<DiscountBestBeforeScalesItem> discountBestBeforeScalesItems, DiscountType discountType);
        Errors Accept(ReceiptItemCollection receiptItemCollection);
        int StringsID { get; }
    }
}
