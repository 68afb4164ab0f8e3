/*
 * Returns the prompting deposit-in handler when the fiscal device uses on-line fiscalization,
 * otherwise one that always succeeds. InitializeDepozitInFactory.Allow uses it when the status
 * check reports no deposit.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class OnLineDepositInitializeFactory
    {
        private Hosts.Host host;

        internal static IOnLineDepositStatus Create(Hosts.Host host,
                                                                            IFiscal fiscal,
                                                                            IWin32Window owner)
        {
            if (fiscal.OnLineFiscalization)
            {
                return new OnLineDepositIn(host,
                                                                    fiscal,
                                                                    owner);
            }

            return new OnLineDepositInNone();
        }
    }
}
