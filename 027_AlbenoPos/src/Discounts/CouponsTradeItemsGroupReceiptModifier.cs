/*
 * Grants coupons for a group of trade items, shown as one coupon display line on the draft.
 * ModifyDraft copies the discount's trade items into fresh counters and walks the draft once per
 * item. Each pass adds fiscal price times count to a shared sum and the count to that item's
 * counter. Coupons are granted only when every listed item has a non-zero counted quantity. The
 * counters are rebuilt on each call, so no count carries over between drafts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    internal class CouponsTradeItemsGroupReceiptModifier : IReceiptModifier
    {
        /// <summary>
        /// A typed wrapper over CollectionBase, so counters can be indexed and added as
        /// CountableTradeItem without casting.
        /// </summary>
        private class CountableTradeItemsCollection : CollectionBase
        {
            public int Add(CountableTradeItem item)
            {
                return List.Add(item);
            }

            public CountableTradeItem this[int index]
            {
                get
                {
                    return (CountableTradeItem)List[index];
                }
                set
                {
                    List[index] = value;
                }
            }
        }

        /// <summary>
        /// Takes only the Id of the given item; Count starts at zero and is filled by
        /// CalculateTotal.
        /// </summary>
        private class CountableTradeItem : TradeItem
        {
            private decimal count;

            public CountableTradeItem(TradeItem item)
                : base(item.Id)
            {
            }
            public decimal Count { get { return count; } set { count = value; } }
            
        }

        private readonly CouponsTradeItemsGroupDiscount discount;
        private readonly Albeno.Pos.UI.Controls.Receipts receipts;

        public CouponsTradeItemsGroupReceiptModifier(Albeno.Pos.UI.Controls.Receipts receipts, CouponsTradeItemsGroupDiscount discount)
        {
            this.receipts = receipts;
            this.discount = discount;
        }

        #region IReceiptModifier Members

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
            CountableTradeItemsCollection items = GetCountable();
            decimal sum = CalculateTotal(items, draft);

            if (Validate(items))
            {
                // Computes whole coupons from the combined value: 45.00 with CouponValue 20 gives
                // 2. Zero coupons add nothing, and a zero CouponValue makes the division throw.
                int count = (int)Math.Floor(sum / discount.CouponValue);
                if (count == 0)
                    return;
                string description = discount.Description;
                if (description.Length > 24)
                    description = description.Substring(0, 24);
                draft.AddCouponDisplayItem(new CouponsDisplayItem(description, count));
            }
        }

        #endregion

        private CountableTradeItemsCollection GetCountable()
        {
            CountableTradeItemsCollection items = new CountableTradeItemsCollection();
            foreach (TradeItem item in discount.TradeItems)
            {
                items.Add(new CountableTradeItem(new CountableTradeItem(item)));
            }
            return items;
        }

        private decimal CalculateTotal(CountableTradeItemsCollection items, Draft draft)
        {
            decimal sum = 0;
            foreach (CountableTradeItem item in items)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.Ptr == item.Id)
                    {
                        // Sums fiscal price times count over matching lines, so 2 at 3.00 and 1 at
                        // 4.50 give 10.50, and adds each count to the item's counter.
                        sum += draftItem.Fiscal.Price * draftItem.Count;
                        item.Count += draftItem.Count;
                    }
                }
            }
            return sum;
        }

        private bool Validate(CountableTradeItemsCollection items)
        {
                // An empty trade item list passes, but the sum is then zero and no coupon line
                // results.
                foreach (CountableTradeItem item in items)
                {
                    if (item.Count == 0)
                        return false;
                }
            return true;
        }


    }
}
