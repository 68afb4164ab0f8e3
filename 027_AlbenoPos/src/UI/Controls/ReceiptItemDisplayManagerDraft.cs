using System;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Shows the draft under each receipt line: where the draft (the receipt after its discounts)
    /// gives the line another count or price, these show as the line's secondary values, and the
    /// footer shows the total with the benefit the total discount gives.
    /// </summary>
    internal class ReceiptItemDisplayManagerDraft : IReceiptItemDisplayManager
    {
        /// <summary>
        /// Row height in pixels: room for three text lines (primary, secondary, batch remainder).
        /// </summary>
        internal const int RowHeight = 60;

        private readonly IReceiptItemDisplayTotalDiscount totalDiscount;
        private Draft draft;

        public ReceiptItemDisplayManagerDraft(IReceiptItemDisplayTotalDiscount totalDiscount)
        {
            this.totalDiscount = totalDiscount;
        }

        public void InitializeDraft(Draft draft)
        {
            this.draft = draft;
        }

        /// <summary>
        /// Every new draft can change the values drawn, so the list is always repainted.
        /// </summary>
        public bool DoInvalidate
        {
            get { return true; }
        }

        public void DraftItemsClear()
        {
            draft = null;
        }

        public int RowIndex
        {
            get { return RowHeight; }
        }

        public decimal TotalDraft(decimal itemsTotal)
        {
            return totalDiscount.TotalWithBenefit(draft, itemsTotal);
        }

        public string TotalDiscountInfo
        {
            get { return totalDiscount.DiscountInfo; }
        }

        public Draft Draft
        {
            get { return draft; }
        }
    }
}
