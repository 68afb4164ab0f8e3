using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Shows a card form and handles its closing, both over an owner window with a loyalty card
    /// validator, a fiscal device and a host. Closing also receives the draft.
    /// </summary>
    internal interface ICardForm
    {
        DialogResult ShowCardForm(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host);
        DialogResult OnCloseCardForm(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host, Draft draft);
    }
}
