/*
 * Returns the correcting handler when the fiscal device uses on-line fiscalization. Otherwise it
 * returns one whose Validate shows nothing and returns null.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class OnLineDepositUpdateFactory
    {
        private Hosts.Host host;

        internal static IOnLineDepositUpdate Create(Hosts.Host host,
                                                                            IFiscal fiscal,
                                                                            IWin32Window owner)
        {
            if (fiscal.OnLineFiscalization)
            {
                return new OnLineDepositUpdate(host,
                                                                     fiscal,
                                                                     owner);
            }

            return new OnLineDepositUpdateNone();
        }
    }
}
