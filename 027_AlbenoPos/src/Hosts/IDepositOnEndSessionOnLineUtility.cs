/*
 * IncludeDeposit maps one decimal to another, DoWithDraw takes an owner window and returns a bool,
 * and EDepositOnEndSession returns Errors.
 */
namespace Albeno.Pos.Hosts;

using System.Windows.Forms;

    internal interface IDepositOnEndSessionOnLineUtility {
        decimal IncludeDeposit(decimal depositIn);
        bool DoWithDraw(IWin32Window owner, decimal gotovinaUmanjenaZaDepozit);
        Errors EDepositOnEndSession(decimal gotovinaUmanjenaZaDepozit);
    }
