using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks the receipt line that gets the forced discount. Lines that are skipped (voided),
    /// already discounted by force, blocked for discounts, on action when the reason does not
    /// allow it, or of the item type that may not be mixed, are not offered. CurrentId is the
    /// line's index in the receipt, -1 when the cashier leaves without choosing.
    /// </summary>
    class ForcedDiscount : ChoiceDialog
    {
        public ForcedDiscount(ReceiptItemCollection items, string header, bool onActionItems, bool useDiscountBlockType, int current, string reason, int differentItemTypes)
        {
            this.header.Buffer = header;
            this.Text = reason;
            for (int i = 0; i < items.Count; i++)
            {
                ReceiptItem item = items[i];
                if (ReceiptItemStatusManager.SkipReceiptItem(item) || item.ForcedDiscountApplied ||
                    (useDiscountBlockType && item.Record.DiscountBlockType != 0) ||
                    (!onActionItems && item.AcModel != 0) ||
                    item.Record.Fk_St_22 == differentItemTypes)
                {
                    continue;
                }
                AddChoice(i.ToString(), string.Format("{0}  {1} x {2}", item.Fiscal.NameItemScreenDisplay, item.Count.ToString("N3", Formats.Digits.Local), item.Fiscal.Price.ToString("N2", Formats.Digits.Local)));
            }
        }

        public int CurrentId
        {
            get
            {
                if (Result != ThreeStateResultType.Ok || SelectedCode == null)
                {
                    return -1;
                }
                return int.Parse(SelectedCode);
            }
        }
    }
}
