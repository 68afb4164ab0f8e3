using System;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The receipt list without the draft: each line shows only its own values and the footer the
    /// receipt's own total. Nothing of a draft is drawn, so none is kept (Draft is null) and a new
    /// draft needs no repaint.
    /// </summary>
    internal class ReceiptItemDisplayManagerDefault : IReceiptItemDisplayManager
    {
        public void InitializeDraft(Draft draft)
        {
            // No draft is shown, so there is none to keep.
        }

        public bool DoInvalidate
        {
            get { return false; }
        }

        public void DraftItemsClear()
        {
            // No draft is kept, so there is none to clear.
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
