namespace Albeno.Pos.Hosts
{
    using Albeno.Pos;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.Formats;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UI.Forms;
    using System.Windows.Forms;

    class DepositOnEndSessionOnLineUtilityWithDraw : IDepositOnEndSessionOnLineUtility
    {
        #region konstante

        private const string MSG_DEPOSIT_OUT_DIALOG_ON_SESSION = "DA LI ŽELITE DA URADITE PREDAJU PAZARA KA PORESKOJ UPRAVI (IZLAZ GOTOVINE IZ KASE)?";


        #endregion

        #region polja

        private Host host;

        #endregion

        public DepositOnEndSessionOnLineUtilityWithDraw(Host host)
        {
            this.host = host;
        }

        public decimal IncludeDeposit(decimal depositIn)
        {
            // Always zero, whatever depositIn is.
            return 0m;
        }

        public bool DoWithDraw(IWin32Window owner, decimal gotovinaUmanjenaZaDepozit)
        {
            // The cashier confirms against the amount shown with two decimals in the local digit
            // format; the result is Permit.Show's answer unchanged.
            if (Permit.Show(owner, MSG_DEPOSIT_OUT_DIALOG_ON_SESSION, gotovinaUmanjenaZaDepozit.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)))
            {
                return true;
            }

            return false;
        }

        public Errors EDepositOnEndSession(decimal gotovinaUmanjenaZaDepozit)
        {
            // Negated so the handed-over cash is booked as a withdrawal: confirming 1500.00
            // records a deposit of -1500.00.
            return host.SetDeposit
            (
                host.User.Point.Sector.EDepositOnEndSession.Id,
                -gotovinaUmanjenaZaDepozit,
                host.User.Ptr
            );
        }
    }
}
