/*
 * Implements the bill-discount selector as a no-op: Select returns at once and shows nothing.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountMessageInfo : IBillDiscountSelector
    {
        public void Select(IWin32Window owner)
        {
        }
    }
}
