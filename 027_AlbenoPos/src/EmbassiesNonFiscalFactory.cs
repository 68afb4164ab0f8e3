/*
 * Chooses the non-fiscal print model for embassy sales from a configuration value, and lets a
 * resolved partner force the embassy model.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

namespace Albeno.Pos
{
    class EmbassiesNonFiscalFactory
    {

        internal static IEmbassiesNonFiscal GetEmbassiesNonFiscal(CompanyData company, IFiscal fiscal, Host host, EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModelConfiguration, PartnersProxy partnerProxy)
        {

            // Only Embassy builds a real model, picked by printer type in
            // InternalEmbassieModelFactory; every other value gets a model whose print does
            // nothing, so null is never returned.
            switch (embassiesNonFiscalModelConfiguration)
            {
                case EmbassiesNonFiscalModelConfiguration.Embassy:
                    return (new InternalEmbassieModelFactory()).CreateModel(company, fiscal, host, partnerProxy);
                default:
                    return new EmbassiesNonFiscalNull();

            }
        }

        /// <summary>
        /// Mogucnost od spolnje spregove pri frorsiranom unosu dodela postkal modela embassi i obrnuto u zavisnosti od kupca
        /// </summary>
        /// <param name="embassiesNonFiscalModelConfiguration"></param>
        /// <param name="partnersProxy"></param>
        /// <returns></returns>
        internal static EmbassiesNonFiscalModelConfiguration GetEmbassiesNonFiscalModelConfiguration(EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModelConfiguration, PartnersProxy partnersProxy)
        {
            // A partner result switches to Embassy whatever was configured; if reading the proxy
            // throws, for instance on a null proxy, the error is swallowed and the given
            // configuration comes back unchanged.
            try
            {
                if (partnersProxy.PartnersResultProxy.Result != null)
                {
                    return EmbassiesNonFiscalModelConfiguration.Embassy;
                }
            }
            catch { }
            return embassiesNonFiscalModelConfiguration;
        }
    }
}
