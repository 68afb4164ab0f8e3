/*
 * Holds the fixed settings of a barcode trade-item discount: id, minimal amount, loyalty
 * condition, online authorization settings, and whether it may stack on a regular discount. The
 * item, loyalty series and club card lists start empty in the constructor. They are exposed as
 * mutable lists, so callers fill them after construction.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeTradeItemDiscount
    {
        private readonly int id;
        private readonly decimal minimalAmount;
        private readonly bool loyaltyConditioned;
        private readonly IList<BarcodeTradeItemDiscountItem> items;
        private readonly IList<string> loyaltySeries;
        private readonly IList<string> loyaltyClubCards;

        public BarcodeTradeItemDiscount(int id, decimal minimalAmount, bool loyaltyConditioned, BarCodeDiscountOnLine barCodeDiscountOnLine, bool allowDiscountOnRegularDiscount)
        {
            this.id = id;
            this.minimalAmount = minimalAmount;
            this.loyaltyConditioned = loyaltyConditioned;
            items = new List<BarcodeTradeItemDiscountItem>();
            loyaltySeries = new List<string>();
            loyaltyClubCards = new List<string>();
            BarCodeDiscountOnLine = barCodeDiscountOnLine;
            AllowDiscountOnRegularDiscount = allowDiscountOnRegularDiscount;
        }

        public int Id
        {
            get { return id; }
        }

        public decimal MinimalAmount
        {
            get { return minimalAmount; }
        }

        public bool LoyaltyConditioned
        {
            get { return loyaltyConditioned; }
        }

        public IList<BarcodeTradeItemDiscountItem> Items
        {
            get { return items; }
        }

        public IList<string> LoyaltySeries
        {
            get { return loyaltySeries; }
        }

        public IList<string> LoyaltyClubCards
        {
            get { return loyaltyClubCards; }
        }

        /// <summary>
        /// Assigned only in the constructor, with whatever value the caller passes, which may be
        /// null.
        /// </summary>
        public BarCodeDiscountOnLine BarCodeDiscountOnLine { get; private set; }

        /// <summary>
        /// Assigned only in the constructor and read-only afterwards.
        /// </summary>
        public bool AllowDiscountOnRegularDiscount { get; private set; }
    }
}
