using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Asks, over an owner window, whether a voucher value is permitted.
    /// </summary>
    internal interface IVoucerValueDialog
    {
        bool Permit(IWin32Window owner);
    }
}
