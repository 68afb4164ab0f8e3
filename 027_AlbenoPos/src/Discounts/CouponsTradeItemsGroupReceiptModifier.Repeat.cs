/*
 * Grants coupons for a group of trade items only when every listed item is present in the draft.
 * ModifyDraft builds a fresh countable copy of the listed items on each call. CalculateTotal fills
 * in their counts and sums the value of the matching draft lines, and Validate rejects the draft
 * if any listed item has no count. The coupon count is that value divided by CouponValue, rounded
 * down. The receipt-level members do nothing.
 */
namespace Albeno.Pos.Discounts
{
    using System;
    using System.Collections;

    using Albeno.Pos.UI.Controls;

    /// <summary>
    /// Ovaj se modifier koristi za popuste sa kuponima za grupu trgovackih artikala.
    /// </summary>
    class CouponsTradeItemsGroupReceiptModifier : IReceiptModifier
    {
        private readonly CouponsTradeItemsGroupDiscount discount;
        private readonly Receipts receipts;

        public CouponsTradeItemsGroupReceiptModifier(Receipts receipts, CouponsTradeItemsGroupDiscount discount)
        {
            this.receipts = receipts;
            this.discount = discount;
        }

        /// <summary>
        /// Vraca koji je tip modifiera.
        /// </summary>
        public DiscountType Discount
        {
            get { return DiscountType.CouponsTradeItemsGroup; }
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
            // New countable items are built on every call, so counts from an earlier evaluation do
            // not carry over.
            var items = GetCountable();
            decimal couponValue = CalculateTotal(items, draft);
            if (Validate(items))
            {
                // Matching lines worth 130.00 with a CouponValue of 50 give 2 coupons; anything
                // under 50 gives none.
                int couponsCount = (int)Math.Floor((double)(couponValue / discount.CouponValue));
                if (couponsCount == 0)
                {
                    return;
                }

                string description = discount.Description;
                if (description.Length > 24)
                {
                    description = description.Substring(0, 24);
                }

                draft.AddCouponDisplayItem(new CouponsDisplayItem(description, couponsCount));
            }
        }

        private CountableTradeItemsCollection GetCountable()
        {
            var collection = new CountableTradeItemsCollection();
            foreach (var tradeItem in discount.TradeItems)
            {
                // Wraps the trade item twice. Only the Id is passed on, and the count starts at
                // zero.
                collection.Add(new CountableTradeItem(new CountableTradeItem(tradeItem)));
            }

            return collection;
        }

        private decimal CalculateTotal(CountableTradeItemsCollection items, Draft draft)
        {
            decimal couponValue = 0;

            foreach (CountableTradeItem tradeItem in items)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.Ptr == tradeItem.Id)
                    {
                        // The value comes from Fiscal.Price times Count, and the same count is
                        // added to the countable item for Validate.
                        couponValue += draftItem.Fiscal.Price * draftItem.Count;
                        tradeItem.Count += draftItem.Count;

                    }
                }
            }

            return couponValue;
        }

        private bool Validate(CountableTradeItemsCollection items)
        {
            foreach (CountableTradeItem tradeItem in items)
            {
                // A zero count means no draft line matched, or the matching counts summed to zero,
                // so no coupons are given.
                if (tradeItem.Count == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A trade item carrying a running count for one evaluation.
        /// </summary>
        class CountableTradeItem : TradeItem
        {
            private decimal count;

            public CountableTradeItem(TradeItem item)
                : base(item.Id)
            {
            }

            public decimal Count
            {
                get { return count; }
                set { count = value; }
            }
        }

        class CountableTradeItemsCollection : CollectionBase
        {
            public int Add(CountableTradeItem item)
            {
                return List.Add(item);
            }

            public CountableTradeItem this[int index]
            {
                get { return (CountableTradeItem)List[index]; }
                set { List[index] = value; }
            }
        }
    }
}
