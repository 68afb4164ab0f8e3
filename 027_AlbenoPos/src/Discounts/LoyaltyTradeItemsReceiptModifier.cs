/*
 * Awards loyalty points for quantities of configured trade items in a draft. ModifyDraft works
 * only after Activate stores an identifier. For each trade item it sums the counts of matching
 * draft lines and adds a TradeItemLoyaltyInfo when the result is positive; the other hooks do
 * nothing.
 */
using System;
namespace Albeno.Pos.Discounts
{
    internal class LoyaltyTradeItemsReceiptModifier : IReceiptModifier, IModifierActivator
    {
        private readonly LoyaltyTradeItemsDiscount discount;
        private string identifier;
        private ILoyaltyCardValidator loyaltyCardValidator;
        public DiscountType Discount
        {
            get
            {
                return DiscountType.LoyaltySingleTradeItem;
            }
        }

        public LoyaltyTradeItemsReceiptModifier(LoyaltyTradeItemsDiscount discount)
        {
            this.discount = discount;
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            if (!IsActive)
            {
                return;
            }
            foreach (TradeItem tradeItem in discount.TradeItems)
            {
                DraftItemCollection itemCollection = Find(draft, tradeItem.Id);
                // Several draft lines can refer to the same trade item, so their counts are added
                // together.
                decimal quantity = 0m;
                foreach (DraftItem draftItem in itemCollection)
                {
                    quantity += draftItem.Count;
                }
                decimal points;
                try
                {
                    // Full multiples of Minimum times CouponValue, floored; e.g. 7 units, factor
                    // 1, minimum 3 and coupon value 5 give floor(7 / 3) = 2, then 10 points.
                    points = Math.Floor(Math.Floor(quantity * tradeItem.Factor / tradeItem.Minimum) * tradeItem.CouponValue);
                }
                catch
                {
                    // Any exception in the calculation, such as dividing by a zero Minimum, leaves
                    // zero points for this item.
                    points = 0m;
                }
                if (points > 0m)
                {
                    draft.Loyalty.Add(new TradeItemLoyaltyInfo(tradeItem.Id, points));
                }
            }
        }

        /// <summary>
        /// Collects draft items whose Ptr equals the trade item id; an empty collection yields a
        /// quantity of zero.
        /// </summary>
        private DraftItemCollection Find(Draft draft, int id)
        {
            DraftItemCollection draftItemCollection = new DraftItemCollection();
            foreach (DraftItem current in draft.Items)
            {
                if (current.Ptr == id)
                {
                    draftItemCollection.Add(current);
                }
            }
            return draftItemCollection;
        }
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            this.identifier = identifier;
            this.loyaltyCardValidator = loyaltyCardValidator;
        }

        public void Deactivate()
        {
            identifier = null;
            loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get
            {
                return identifier != null;
            }
        }
    }
}
