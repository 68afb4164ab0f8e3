using System;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.Configurations
{
    /// <summary>
    /// Reads and writes the VPFR settings (AdditionalConfigurationTags) in the till's system configuration.
    /// </summary>
    public class AdditionalConfigEsirManager
    {
        private readonly ISystemConfigurationManager systemConfigurationManager;

        public AdditionalConfigEsirManager(ISystemConfigurationManager systemConfigurationManager)
        {
            this.systemConfigurationManager = systemConfigurationManager;
        }

        internal AdditionalConfigurationEsir GetAdditionalConfigurationEsir
        {
            get { return OnReader(); }
        }

        internal AdditionalConfigurationEsir OnReader()
        {
            var additionalConfigurationEsir = new AdditionalConfigurationEsir();

            additionalConfigurationEsir.Pak = systemConfigurationManager.GetString(AdditionalConfigurationTags.TAG_VPFR_PAK);
            additionalConfigurationEsir.Serial = systemConfigurationManager.GetString(AdditionalConfigurationTags.TAG_VPFR_SERIAL);
            additionalConfigurationEsir.Proxy = systemConfigurationManager.GetString(AdditionalConfigurationTags.TAG_VPFR_PROXY);
            additionalConfigurationEsir.ProxyUserName = systemConfigurationManager.GetString(AdditionalConfigurationTags.TAG_VPFR_PROXY_USER);
            additionalConfigurationEsir.ProxyPassword = systemConfigurationManager.GetString(AdditionalConfigurationTags.TAG_VPFR_PROXY_PASSWORD);
            additionalConfigurationEsir.VpfrTimeout = systemConfigurationManager.GetInt32(AdditionalConfigurationTags.TAG_VPFR_TIMEOUT);
            additionalConfigurationEsir.SdcTypeDefault = systemConfigurationManager.GetString(AdditionalConfigurationTags.TAG_VPFR_SDCTypeDefault);

            return additionalConfigurationEsir;
        }

        /// <summary>
        /// Null when every value was written; else the error met.
        /// </summary>
        internal Errors OnWriter(AdditionalConfigurationEsir additionalConfigurationEsir)
        {
            try
            {
                systemConfigurationManager.SetString(AdditionalConfigurationTags.TAG_VPFR_PAK, additionalConfigurationEsir.Pak);
                systemConfigurationManager.SetString(AdditionalConfigurationTags.TAG_VPFR_SERIAL, additionalConfigurationEsir.Serial);
                systemConfigurationManager.SetString(AdditionalConfigurationTags.TAG_VPFR_PROXY, additionalConfigurationEsir.Proxy);
                systemConfigurationManager.SetString(AdditionalConfigurationTags.TAG_VPFR_PROXY_USER, additionalConfigurationEsir.ProxyUserName);
                systemConfigurationManager.SetString(AdditionalConfigurationTags.TAG_VPFR_PROXY_PASSWORD, additionalConfigurationEsir.ProxyPassword);
                systemConfigurationManager.SetInt32(AdditionalConfigurationTags.TAG_VPFR_TIMEOUT, additionalConfigurationEsir.VpfrTimeout);
                systemConfigurationManager.SetString(AdditionalConfigurationTags.TAG_VPFR_SDCTypeDefault, additionalConfigurationEsir.SdcTypeDefault);
                return null;
            }
            catch (Exception ex)
            {
                return new Errors(ex.Message);
            }
        }
    }
}
