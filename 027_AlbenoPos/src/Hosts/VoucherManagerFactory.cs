/*
 * Picks the IVoucherManager by fiscal device type. An NCR7199 gets VoucherManagerMne, and any
 * other device, including null because the is check fails for null, gets VoucherManager. Both
 * receive the same arguments.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Hosts
{
    class VoucherManagerFactory
    {
        internal IVoucherManager Create(Master owner, Host host, IPosTerminal posTerminal, IFiscal fiscal, bool isActive)
        {
            if (fiscal is NCR7199)
                return new VoucherManagerMne(owner, host, posTerminal, fiscal, isActive);
            return new VoucherManager(owner, host, posTerminal, fiscal, isActive);
        }
    }
}
