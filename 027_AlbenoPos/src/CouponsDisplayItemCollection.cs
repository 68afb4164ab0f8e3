/*
 * A list of coupon display items whose TotalCoupons sums every item's Quantity on each read; an
 * empty list totals 0.
 */
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class CouponsDisplayItemCollection : List<CouponsDisplayItem>
    {
        public int TotalCoupons
        {
            get
            {
                int total = 0;

                foreach (CouponsDisplayItem c in this)
                {
                    total += c.Quantity;
                }

                return total;
            }
        }
    }
}
