/*
 * Adapts a trade-item barcode discount to the shared barcode-discount shape. The id and loyalty
 * flag come from the discount, while the name and manual flag are passed in. There is no discount
 * code and no validity dates. Each of the discount's items becomes one detail.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class DiscountBarCodeTradeItemDiscount : IDiscountBarCode
    {
        internal DiscountBarCodeTradeItemDiscount(BarcodeTradeItemDiscount discount, string name, bool allowManual)
        {
            this.DiscountId = discount.Id;
            this.DiscountCode = string.Empty;
            this.Name = name;
            // Both dates are DateTime.MinValue, because this discount carries no validity period.
            this.DateFrom = DateTime.MinValue;
            this.DateUntil = DateTime.MinValue;
            this.IsLoyalty = discount.LoyaltyConditioned;
            this.AllowManual = allowManual;
            this.DiscountBarCodeDetails = new List<DiscountBarCodeDetail>();
            foreach (BarcodeTradeItemDiscountItem item in discount.Items)
            {
                // Barcode, quantity, value, name and application kind are copied for each item, so
                // the trade-item layout can show a different value form per line.
                this.DiscountBarCodeDetails.Add(new DiscountBarCodeDetail() { BarCode = item.Barcode, Count = item.Quantity, DiscountValue = item.DiscountValue, NameItem = item.NameItem, ValueApplication = item.ValueApplication});
            }
        }

        public string DiscountCode { get; private set; }

        public int DiscountId { get; private set; }

        public string Name { get; private set; }

        public DateTime DateFrom { get; private set; }

        public DateTime DateUntil { get; private set; }

        public bool IsLoyalty { get; private set; }

        public IList<DiscountBarCodeDetail> DiscountBarCodeDetails { get; private set; }

        public bool AllowManual { get; private set; }
    }
}
