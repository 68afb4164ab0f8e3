/*
 * Sorting record for annual loyalty accounts: account id, validity end and discount percentage.
 */
using System;

namespace Albeno.Pos.Hosts
{
    internal class PaymentAccountDiscount
    {
        internal decimal DiscountPercentage { get; set; }

        internal DateTime ValidTo { get; set; }

        internal int AccountId { get; set; }
    }
}
