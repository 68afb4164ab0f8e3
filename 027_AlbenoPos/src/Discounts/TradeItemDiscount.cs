/*
 * Describes one quantity discount: its id, the minimal amount a draft must reach, whether it needs
 * a loyalty card, and the per-item entries it discounts. Items, LoyaltySeries and LoyaltyClubCards
 * start empty and are filled through the returned lists, because the readonly fields fix only the
 * references. TradeItemReceiptModifier.Activate adds card identifiers to LoyaltySeries this way.
 * AllowDiscountOnRegularDiscount lets lines with LoyaltyCardNumberDiscountApplied, or with
 * OriginOff 11, qualify as well.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    // Reprezents quantity discount
    internal class TradeItemDiscount
    {
        private readonly int id;
        private readonly decimal minimalAmount;
        private readonly bool loyaltyConditioned;
        private readonly IList<TradeItemDiscountItem> items;
        private readonly IList<string> loyaltySeries;
        private readonly IList<string> loyaltyClubCards;

        public TradeItemDiscount(int id, decimal minimalAmount, bool loyaltyConditioned, bool allowDiscountOnRegularDiscount)
        {
            this.id = id;
            this.minimalAmount = minimalAmount;
            this.loyaltyConditioned = loyaltyConditioned;
            this.items = new List<TradeItemDiscountItem>();
            this.loyaltySeries = new List<string>();
            this.loyaltyClubCards = new List<string>();
            this.AllowDiscountOnRegularDiscount = allowDiscountOnRegularDiscount;
        }

        public int Id
        {
            get { return this.id; }
        }

        public decimal MinimalAmount
        {
            get { return this.minimalAmount; }
        }

        public bool LoyaltyConditioned
        {
            get { return this.loyaltyConditioned; }
        }

        public IList<TradeItemDiscountItem> Items
        {
            get { return this.items; }
        }

        public IList<string> LoyaltySeries
        {
            get { return this.loyaltySeries; }
        }

        public IList<string> LoyaltyClubCards
        {
            get { return this.loyaltyClubCards; }
        }

        public bool AllowSteps
        {
            get;
            private set;
        }

        public bool AllowDiscountOnRegularDiscount
        {
            get;
            private set;
        }
    }
}
