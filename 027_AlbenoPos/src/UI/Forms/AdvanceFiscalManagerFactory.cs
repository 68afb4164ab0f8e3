/*
 * Chooses the advance-payment manager for a sale: the full manager is built only when the fiscal
 * device is a TmSrb, the host has a server and the sector defines an advance partner; otherwise a
 * no-op manager.
 */
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using ESIR_API.Hosts;
using Host = Albeno.Pos.Hosts.Host;

namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceFiscalManagerFactory
    {
        internal IAdvanceFiscalManager Create(IFiscal fiscal, Host host, PartnerInfo partnerInfo, IWin32Window owner, int idPartner, ESIR_API.Hosts.IServer server)
        {
            if ((fiscal is TmSrb) && (host.Server != null) && (host.User.Point.Sector.PartnerAdvance != null))
            {
                return new AdvanceFiscalManagerRs(host, partnerInfo, owner, idPartner, server);
            }

            return new AdvanceFiscalManagerNone();
        }
    }
}
