using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// A best-before discount on a scales item (Host.DiscountBestBeforeScalesItems): the item, the
    /// dates the discount holds and its percentage, with the item's price and count when it was read.
    /// </summary>
    internal class DiscountBestBeforeScalesItem
    {
        private readonly int id;
        private readonly int ptr;
        private readonly DateTime bestBefore;
        private readonly DateTime validFrom;
        private readonly DateTime validTo;
        private readonly decimal discountPercent;
        private readonly decimal price;
        private readonly decimal count;

        public DiscountBestBeforeScalesItem(int id, int ptr, DateTime bestBefore, DateTime validFrom, DateTime validTo, decimal discountPercent, decimal price, decimal count)
        {
            this.id = id;
            this.ptr = ptr;
            this.bestBefore = bestBefore;
            this.validFrom = validFrom;
            this.validTo = validTo;
            this.discountPercent = discountPercent;
            this.price = price;
            this.count = count;
        }

        public int Id { get { return id; } }
        public int Ptr { get { return ptr; } }
        public decimal DiscountPercent { get { return discountPercent; } }

        /// <summary>
        /// The item's price less the discount, to two decimals.
        /// </summary>
        public decimal PriceOff { get { return Math.Round(price * (100m - discountPercent) / 100m, 2, MidpointRounding.AwayFromZero); } }
    }
}
