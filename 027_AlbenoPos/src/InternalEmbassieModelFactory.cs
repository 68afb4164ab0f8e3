/*
 * Picks the embassy print model by printer type: a TmSrb device gets EmbassiesNonFiscalSrb, any
 * other IFiscal gets EmbassiesNonFiscal, built from the same arguments.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

namespace Albeno.Pos
{
    class InternalEmbassieModelFactory
    {
        internal IEmbassiesNonFiscal CreateModel(CompanyData company, IFiscal fiscal, Host host, PartnersProxy partnerProxy)
        {
            if (fiscal is TmSrb)
            {
                return new EmbassiesNonFiscalSrb(company, fiscal, host, partnerProxy);
            }
            else
            {
                return new EmbassiesNonFiscal(company, fiscal, host, partnerProxy);
            }

        }
    }
}
