using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Adds a payment tax value over an owner window and returns a boolean.
    /// </summary>
    internal interface IAddPaymentTaxValue
    {
        bool Add(IWin32Window owner);
    }
}
