using System;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Builds the display of one receipt row: its own values, and for secondary values the draft
    /// line made from it (DraftItem.GuidIdReference is the receipt item's GuidId) that has another
    /// count or price. Without a shown draft the row has no secondary values.
    /// </summary>
    internal class ReceiptItemDraftDisplayFactory
    {
        public IReceiptItemDraftDisplay Create(ReceiptItem item, IReceiptItemDisplayManager displayManager, System.Drawing.Graphics graphics, float top, float width, float height)
        {
            DraftItem draftItem = null;
            Draft draft = displayManager.Draft;
            if (draft != null && item.ItemStatusType == ReceiptItemStatusType.Item && item.GuidId != Guid.Empty)
            {
                foreach (DraftItem candidate in draft.Items)
                {
                    if (candidate.GuidIdReference == item.GuidId && (candidate.Price != item.Fiscal.Price || candidate.Count != item.Count))
                    {
                        draftItem = candidate;
                        break;
                    }
                }
            }
            return new ReceiptItemDraftDisplay(item, draftItem, graphics, top, width, height);
        }
    }
}
