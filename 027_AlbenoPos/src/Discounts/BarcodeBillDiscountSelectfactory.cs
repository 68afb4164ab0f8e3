/*
 * Picks the bill-discount selector. When coupon activation is off, or the manager returns no
 * discounts for DiscountType.Null, a selector that does nothing is returned. Otherwise the
 * dialog-driven selector gets the manager and the scanned barcodes.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountSelectfactory
    {
        internal static IBillDiscountSelector Create(ReceiptModifiersManager manager, IList<string> barcodes, bool enableDiscountCouponActivation)
        {
            if (!enableDiscountCouponActivation || manager.DiscountBarCode(DiscountType.Null).Count == 0)
            {
                return new BarcodeBillDiscountMessageInfo();
            }

            return new BarcodeBillDiscountSelector(manager, barcodes);
        }
    }
}
