using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks a loyalty button choice over an owner window, with ProfitApp allowed or not, and gives
    /// the button's visibility and pointer.
    /// </summary>
    internal interface ILoyaltyButtonChoiceModifier
    {
        LoyaltyButtonChoiceType Manage(IWin32Window owner, bool allowProfitApp);
        
        bool ButtonVisible { get; }
        int ButtonPtr { get; }
    }
}
