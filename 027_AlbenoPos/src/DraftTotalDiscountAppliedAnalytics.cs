/*
 * Records discount amounts applied to a draft, each tagged with its DiscountType and whether it
 * came through loyalty, and sums them. An entry is read-only after construction. The collection's
 * Add keeps only non-null entries with a positive Amount, and its totals add Amount over all
 * entries, or over one type split by the loyalty flag.
 */
using Albeno.Pos.Discounts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class DraftTotalDiscountAppliedAnalytics
    {
        private DiscountType acmodel;
        private decimal amount;
        private bool loyalty;

        internal DraftTotalDiscountAppliedAnalytics(DiscountType acmodel, decimal amount, bool loyalty)
        {
            this.acmodel = acmodel;
            this.amount = amount;
            this.loyalty = loyalty;
        }

        internal DiscountType ACmodel
        {
            get { return acmodel; }
        }

        internal decimal Amount
        {
            get { return amount; }
        }

        internal bool Loyalty
        {
            get { return loyalty; }
        }
    }

    internal class DraftTotalDiscountAppliedAnalyticsCollection : CollectionBase
    {
        public decimal Total
        {
            get
            {
                decimal result = 0;
                try
                {
                    foreach (DraftTotalDiscountAppliedAnalytics item in this)
                    {
                        result += item.Amount;
                    }
                }
                catch
                {
                    result = 0;
                }

                return result;
            }
        }

        public void Add(DraftTotalDiscountAppliedAnalytics draftItemDiscountAppliedAnalytics)
        {
            // A null entry, or an Amount of zero or less, is dropped without error, so adding such
            // an entry leaves the collection unchanged.
            if (draftItemDiscountAppliedAnalytics != null && draftItemDiscountAppliedAnalytics.Amount > 0)
                List.Add(draftItemDiscountAppliedAnalytics);
        }

        public DraftTotalDiscountAppliedAnalytics this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 returns null instead of throwing.
                if (index > -1 && index < List.Count)
                {
                    return (DraftTotalDiscountAppliedAnalytics)List[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Sums the entries of one DiscountType three ways in a single pass and returns the sum the
        /// type argument asks for. With entries (A, 5, loyalty), (A, 3, not loyalty) and (B, 2,
        /// loyalty), asking for A gives 5 for Loyalty, 3 for NonLoyalty and 8 for any other value.
        /// </summary>
        internal decimal GetTotalByDiscountType(DiscountType acModel, DraftTotalDiscountAppliedAnalyticsType draftTotalDiscountAppliedAnalyticsType)
        {
            decimal result = 0;
            decimal totalLoyalty = 0;
            decimal totalNonLoyalty = 0;

            try
            {
                foreach (DraftTotalDiscountAppliedAnalytics item in this)
                {
                    if (item.ACmodel == acModel)
                    {
                        result += item.Amount;

                        if (item.Loyalty)
                            totalLoyalty += item.Amount;

                        if (!item.Loyalty)
                            totalNonLoyalty += item.Amount;
                    }
                }
            }
            catch
            { }

            // An exception in the loop is swallowed, so the totals returned are whatever was
            // summed before it.
            if (draftTotalDiscountAppliedAnalyticsType == DraftTotalDiscountAppliedAnalyticsType.Loyalty)
                return totalLoyalty;

            if (draftTotalDiscountAppliedAnalyticsType == DraftTotalDiscountAppliedAnalyticsType.NonLoyalty)
                return totalNonLoyalty;

            return result;
        }
    }
}
