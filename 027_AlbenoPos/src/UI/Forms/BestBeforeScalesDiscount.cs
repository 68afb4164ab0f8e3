using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks the scales line that gets its best-before discount: only lines the back office sent
    /// a discount for (same item) are offered. CurrentId is the line's index in the receipt, -1
    /// when the cashier leaves without choosing; GetResultInfo names the chosen discount.
    /// </summary>
    class BestBeforeScalesDiscount : ChoiceDialog
    {
        private readonly List<DiscountBestBeforeScalesItem> discounts;
        private readonly ReceiptItemCollection items;
        private readonly string title;

        public BestBeforeScalesDiscount(List<DiscountBestBeforeScalesItem> discounts, ReceiptItemCollection items, string header, bool useDiscountBlockType, int current, string title, int differentItemTypes, BestBeforeScalesDiscountType discountType)
        {
            this.discounts = discounts;
            this.items = items;
            this.title = title;
            this.header.Buffer = header;
            for (int i = 0; i < items.Count; i++)
            {
                ReceiptItem item = items[i];
                DiscountBestBeforeScalesItem discount = discounts.Find(x => x.Ptr == item.Record.Ptr);
                if (discount == null || ReceiptItemStatusManager.SkipReceiptItem(item) ||
                    (useDiscountBlockType && item.Record.DiscountBlockType != 0) ||
                    item.Record.Fk_St_22 == differentItemTypes)
                {
                    continue;
                }
                AddChoice(i.ToString(), string.Format("{0}  -{1} %", item.Fiscal.NameItemScreenDisplay, discount.DiscountPercent.ToString("N2", Formats.Digits.Local)));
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

        /// <summary>
        /// The chosen discount as a search result: its id, the line's item and the dialog's title
        /// with the chosen line.
        /// </summary>
        public Albeno.Pos.Search.Result GetResultInfo()
        {
            if (CurrentId < 0)
            {
                return null;
            }
            ReceiptItem item = items[CurrentId];
            DiscountBestBeforeScalesItem discount = discounts.Find(x => x.Ptr == item.Record.Ptr);
            return new Albeno.Pos.Search.Result(item.Record.Ptr, discount.Id, title + " " + SelectedLabel);
        }
    }
}
