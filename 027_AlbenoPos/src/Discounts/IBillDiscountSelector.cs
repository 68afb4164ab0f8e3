/*
 * Select takes the owner window and returns nothing.
 */
namespace Albeno.Pos.Discounts {
    using System.Windows.Forms;

    internal interface IBillDiscountSelector {
        void Select(IWin32Window owner);
    }
}
