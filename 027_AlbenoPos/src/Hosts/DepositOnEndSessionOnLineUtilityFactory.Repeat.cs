using System.Windows.Forms;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnEndSessionOnLineUtilityFactory
    {
        /// <summary>
        /// Kreira specialne ili default metode u odnosu da li se radi ili ne radi o implementaciji interne zabrane
        /// vezane uz staro stanje depozita
        /// </summary>
        internal IDepositOnEndSessionOnLineUtility Create(Host host)
        {
            // Without EDepositOnEndSession the no-op variant is used, so end-of-session handling
            // leaves deposits as they are.
            if (host.User.Point.Sector.EDepositOnEndSession == null)
            {
                return new DepositOnEndSessionOnLineUtilityDefault();
            }

            return new DepositOnEndSessionOnLineUtilityWithDraw(host);
        }
    }

    /// <summary>
    /// Passes depositIn through unchanged. Withdrawal is always allowed, and null means no error.
    /// </summary>
    internal class DepositOnEndSessionOnLineUtilityDefault : IDepositOnEndSessionOnLineUtility
    {
        public decimal IncludeDeposit(decimal depositIn)
        {
            return depositIn;
        }

        public bool DoWithDraw(IWin32Window owner, decimal gotovinaUmanjenaZaDepozit)
        {
            return true;
        }

        public Errors EDepositOnEndSession(decimal gotovinaUmanjenaZaDepozit)
        {
            return null;
        }
    }
}
