/*
 * Pairs a discount pointer with its discount type; both can be set only inside the assembly.
 */
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    internal class LoyaltyDiscount
    {
        internal long PtrDiscount
        {
            get;
            set;
        }

        internal DiscountType DiscountType
        {
            get;
            set;
        }
    }
}
