/*
 * Shows rescan information over an owner window.
 */
using System.Windows.Forms;

namespace Albeno.Pos.LoyaltyWeb
{
    interface IRescanFreudInfoDisplay
    {
        void Show(IWin32Window owner);
    }
}
