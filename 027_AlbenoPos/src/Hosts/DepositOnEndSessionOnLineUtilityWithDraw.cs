/*
 * Handles end-of-session cash withdrawal. DoWithDraw asks the user to confirm the amount.
 * EDepositOnEndSession then records that amount as a negative deposit through the host.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos;
using System.Drawing;
using Albeno.Pos.UI;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Formats;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnEndSessionOnLineUtilityWithDraw : IDepositOnEndSessionOnLineUtility
    {
        private const string MSG_DEPOSIT_OUT_DIALOG_ON_SESSION = "DA LI ŽELITE DA URADITE PREDAJU PAZARA KA PORESKOJ UPRAVI (IZLAZ GOTOVINE IZ KASE)?";
        Host host;

        public DepositOnEndSessionOnLineUtilityWithDraw(Host host)
        {
            this.host = host;
        }

        public decimal IncludeDeposit(decimal depositIn)
        {
            // Ignores depositIn and always returns zero.
            return 0;

        }

        public bool DoWithDraw(IWin32Window owner, decimal gotovinaUmanjenaZaDepozit)
        {
            // The amount is shown with two decimals in the Digits.LocalFull format. The method
            // returns true only when Permit.Show reports confirmation.
            if(Permit.Show(owner, MSG_DEPOSIT_OUT_DIALOG_ON_SESSION, gotovinaUmanjenaZaDepozit.ToString("N2", Digits.LocalFull)))
            {
                return true;
            }
            return false;
        }

        public Errors EDepositOnEndSession(decimal gotovinaUmanjenaZaDepozit)
        {
            // The amount is negated, so 1500.00 is sent as -1500.00. It goes under the sector's
            // EDepositOnEndSession id and the current user's Ptr.
            return host.SetDeposit(host.User.Point.Sector.EDepositOnEndSession.Id, -gotovinaUmanjenaZaDepozit, host.User.Ptr);
        }
    }
}
