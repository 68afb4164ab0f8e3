/*
 * Chooses the finish step for an embassy sale. Only the Embassy configuration gets a working
 * implementation, picked by the fiscal device, and any other configuration gets the None variant.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class EmbassyModelOnFinishFactory
    {
        #region Methods
        internal IEmbassyModelOnFinish Create(EmbassiesNonFiscalModelConfiguration type, IFiscal fiscal, Host host, Draft draft, UI.Forms.PartnersProxy partnerProxy)
        {
            if (type == EmbassiesNonFiscalModelConfiguration.Embassy)
            {
                // Online fiscalization is checked before the TmSrb type test, so a TmSrb device
                // that reports online fiscalization still gets the Mne variant.
                if (fiscal.OnLineFiscalization)
                {
                    return new EmbassyModelOnFinishMne(type, fiscal, host, draft, partnerProxy);
                }
                else if (fiscal is TmSrb)
                {
                    return new EmbassyModelOnFinishSrb(type, fiscal, host, draft, partnerProxy);
                }
                else
                {
                    return new EmbassyModelOnFinishDefault(type, fiscal, host, draft, partnerProxy);
                }
            }

            return new EmbassyModelOnFinishNone();
        }
        #endregion
    }
}
