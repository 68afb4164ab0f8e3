/*
 * Deposit handling that changes nothing at end of session. IncludeDeposit returns its input,
 * DoWithDraw always reports success, and EDepositOnEndSession returns null, meaning no error.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnEndSessionOnLineUtilityDefault : IDepositOnEndSessionOnLineUtility
    {
        public decimal IncludeDeposit(decimal depositIn)
        {
            return depositIn;
        }

        public bool DoWithDraw(System.Windows.Forms.IWin32Window owner, decimal gotovinaUmanjenaZaDepozit)
        {
            return true;
        }

        public Errors EDepositOnEndSession(decimal gotovinaUmanjenaZaDepozit)
        {
            return null;
        }
    }
}
