/*
 * Holds coupon names with quantities for display; TotalCoupons sums the quantities of all items on
 * each read, giving 0 for an empty collection, and items of 2 and 3 total 5.
 */
using System.Collections.Generic;

namespace Albeno.Pos
{
    /// <summary>
    /// Name and quantity are set once in the constructor and cannot change afterwards.
    /// </summary>
    internal class CouponsDisplayItem
    {
        private readonly string name;
        private readonly int quantity;

        public CouponsDisplayItem(string name, int quantity)
        {
            this.name = name;
            this.quantity = quantity;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public int Quantity
        {
            get
            {
                return quantity;
            }
        }
    }

    internal class CouponsDisplayItemCollection : List<CouponsDisplayItem>
    {
        public int TotalCoupons
        {
            get
            {
                int total = 0;

                foreach (CouponsDisplayItem item in this)
                {
                    total += item.Quantity;
                }

                return total;
            }

        }
    }
}
