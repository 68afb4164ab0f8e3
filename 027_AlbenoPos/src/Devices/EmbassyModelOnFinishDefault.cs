/*
 * Finishes an embassy-model sale by getting a non-fiscal printer object from
 * EmbassiesNonFiscalFactory and printing the stored draft on it.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos.Devices
{
    class EmbassyModelOnFinishDefault : IEmbassyModelOnFinish
    {
        /// <summary>
        /// The constructor arguments are kept until ExecuteFinish passes them to the factory; the
        /// owner window given to ExecuteFinish is not used.
        /// </summary>
        EmbassiesNonFiscalModelConfiguration type;
        IFiscal fiscal;
        Host host;
        Draft draft;
        PartnersProxy partnerProxy;
        internal EmbassyModelOnFinishDefault(EmbassiesNonFiscalModelConfiguration type, IFiscal fiscal, Host host, Draft draft, PartnersProxy partnerProxy)
        {
            this.type = type;
            this.fiscal = fiscal;
            this.host = host;
            this.draft = draft;
            this.partnerProxy = partnerProxy;
        }
        #region IEmbassyModelOnFinish Members

        public void ExecuteFinish(IWin32Window owner)
        {
            IEmbassiesNonFiscal embassyNonFiscal = EmbassiesNonFiscalFactory.GetEmbassiesNonFiscal(host.GetCompany, fiscal, host, type, partnerProxy);
            // The second argument is passed as null.
            embassyNonFiscal.PrintNonFiscal(draft, null);
        }

        #endregion
    }
}
