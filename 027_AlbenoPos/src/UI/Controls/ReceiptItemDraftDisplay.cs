using System;
using System.Drawing;

namespace Albeno.Pos.UI.Controls
{
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// Draws the count, price and amount columns of one receipt row (top, width and height of the
    /// row as the list paints it). The first text line holds the item's own values, the second
    /// the draft's values (secondary), the third, for a line locked by a Kpos2 batch, the draft
    /// count beside the batch remainder the list draws itself.
    /// </summary>
    internal class ReceiptItemDraftDisplay : IReceiptItemDraftDisplay
    {
        private const float LineFirst = 5f;
        private const float LineSecond = 22f;
        private const float LineThird = 39f;
        private const float LineHeight = 12f;

        private readonly ReceiptItem item;
        private readonly DraftItem draftItem;
        private readonly System.Drawing.Graphics graphics;
        private readonly float top;
        private readonly float width;
        private readonly float height;

        private decimal primaryCount;
        private decimal secondaryCount;
        private decimal primaryPrice;
        private decimal secondaryPrice;
        private decimal primaryAmount;

        public ReceiptItemDraftDisplay(ReceiptItem item, DraftItem draftItem, System.Drawing.Graphics graphics, float top, float width, float height)
        {
            this.item = item;
            this.draftItem = draftItem;
            this.graphics = graphics;
            this.top = top;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Works out the values; only item lines have them (coupons and other lines show a name).
        /// </summary>
        public void Manage()
        {
            if (item.ItemStatusType != ReceiptItemStatusType.Item)
            {
                return;
            }
            primaryCount = item.Count;
            primaryPrice = item.Fiscal.Price;
            primaryAmount = item.GetAmountFromDiscount();
            if (draftItem != null)
            {
                secondaryCount = draftItem.Count;
                secondaryPrice = draftItem.Price;
            }
        }

        public decimal PrimaryCount { get { return primaryCount; } }
        public decimal SecondaryCount { get { return secondaryCount; } }
        public decimal PrimaryPrice { get { return primaryPrice; } }
        public decimal SecondaryPrice { get { return secondaryPrice; } }
        public decimal PrimaryAmount { get { return primaryAmount; } }

        /// <summary>
        /// Room the value columns take at the right of the row; the name gets the rest.
        /// </summary>
        public float NameTextWidth { get { return 250f; } }

        public bool HasSecondaryValues { get { return draftItem != null; } }

        public void PrimaryCountTextNotKpos2Locked(SolidBrush brush, Font font)
        {
            Count(primaryCount.ToString("N3", Albeno.Pos.Formats.Digits.Local), LineFirst, brush, font);
        }

        public void SecondaryCountTextNotKpos2Locked(SolidBrush brush, Font font)
        {
            Count(secondaryCount.ToString("N3", Albeno.Pos.Formats.Digits.Local), LineSecond, brush, font);
        }

        /// <summary>
        /// A line locked by a Kpos2 batch shows the count the batch holds; the list draws the rest
        /// (R) under it.
        /// </summary>
        public void PrimaryCountTextKpos2Locked(SolidBrush brush, Font font)
        {
            Count("K: " + item.Record.CountKpos2.ToString("N3", Albeno.Pos.Formats.Digits.Local), LineFirst, brush, font);
        }

        public void SecondaryCountTextKpos2Locked(SolidBrush brush, Font font)
        {
            Count(secondaryCount.ToString("N3", Albeno.Pos.Formats.Digits.Local), LineThird, brush, font);
        }

        public void PrimaryPriceText(SolidBrush brush, Font font)
        {
            Price(primaryPrice, LineFirst, brush, font);
        }

        public void PrimaryAmountText(SolidBrush brush, Font font)
        {
            graphics.DrawString(primaryAmount.ToString("N2", Albeno.Pos.Formats.Digits.Local), font, brush, new RectangleF(width - 80f, top + LineFirst, 75f, height - 10f), Formats.Right);
        }

        public void SecondaryPriceText(SolidBrush brush, Font font)
        {
            Price(secondaryPrice, LineSecond, brush, font);
        }

        private void Count(string text, float line, SolidBrush brush, Font font)
        {
            graphics.DrawString(text, font, brush, new RectangleF(width - 250f, top + line, 68f, LineHeight), Formats.Right);
        }

        private void Price(decimal price, float line, SolidBrush brush, Font font)
        {
            graphics.DrawString(price.ToString("N2", Albeno.Pos.Formats.Digits.Local), font, brush, new RectangleF(width - 140f, top + line, 60f, LineHeight), Formats.Right);
        }
    }
}
