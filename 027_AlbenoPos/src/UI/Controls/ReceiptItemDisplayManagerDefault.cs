using System;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The receipt list as it was before drafts were shown: each line shows only its own values
    /// and the footer the receipt's own total. The draft is kept but nothing of it is drawn, so a
    /// new draft needs no repaint.
    /// </summary>
    internal class ReceiptItemDisplayManagerDefault : IReceiptItemDisplayManager
    {
        private Draft draft;

        public void InitializeDraft(Draft draft)
        {
            this.draft = draft;
        }

        public bool DoInvalidate
        {
            get { return false; }
        }

        public void DraftItemsClear()
        {
            draft = null;
        }

        public int RowIndex
        {
            get { return ReceiptItemDisplayManagerDraft.RowHeight; }
        }

        public decimal TotalDraft(decimal itemsTotal)
        {
            return itemsTotal;
        }

        public string TotalDiscountInfo
        {
            get { return String.Empty; }
        }

        public Draft Draft
        {
            get { return null; }
        }
    }
}
