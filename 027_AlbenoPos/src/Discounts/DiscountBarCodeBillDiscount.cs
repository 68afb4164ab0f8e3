/*
 * Adapts a bill barcode discount to the shared barcode-discount shape that the selection dialogs
 * read. The id, code, description and loyalty flag are copied from the source discount. The given
 * dates and manual flag are stored. The result holds exactly one detail, for the given barcode.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class DiscountBarCodeBillDiscount : IDiscountBarCode
    {
        private readonly BarcodeBillDiscountDiscount discount;

        private readonly DateTime dateFrom;

        private readonly DateTime dateUntil;

        private readonly bool allowManual;

        internal DiscountBarCodeBillDiscount(BarcodeBillDiscountDiscount discount, decimal percent, DateTime dateFrom, DateTime dateUntil, string barcode, bool allowManual)
        {
            this.DiscountId = discount.Id;
            this.DiscountCode = discount.Code;
            this.Name = discount.DiscountDescription;
            this.DateFrom = dateFrom;
            this.DateUntil = dateUntil;
            this.IsLoyalty = discount.LoyaltyConditioned;
            this.AllowManual = allowManual;
            this.DiscountBarCodeDetails = new List<DiscountBarCodeDetail>();
            // The single detail has Count 1 and an empty item name. The given percent becomes its
            // value with Percent application, so the layout shows it as a percentage.
            this.DiscountBarCodeDetails.Add(new DiscountBarCodeDetail() { BarCode = barcode, Count = 1, DiscountValue = percent, ValueApplication = ValueApplicationType.Percent, NameItem = string.Empty });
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
