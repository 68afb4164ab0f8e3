/*
 * Holds a loyalty pointer string and its list of discounts. They start as an empty string and an
 * empty list, so neither is null after construction.
 */
using System.Collections.Generic;
using System.Collections;

namespace Albeno.Pos
{
    internal class LoyaltyDiscounts
    {
        internal LoyaltyDiscounts()
        {
            this.DiscountList = new List<LoyaltyDiscount>();
            this.LoyaltyPtr = string.Empty;
        }

        internal IList<LoyaltyDiscount> DiscountList
        {
            get;
            set;
        }

        internal string LoyaltyPtr
        {
            get;
            set;
        }
    }
}
