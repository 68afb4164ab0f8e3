/*
 * Reads VPFR connection settings from Setup once, in the constructor. It builds CertificateData
 * from them only when both PAK and serial are non-empty. Otherwise GetCertificateData stays null,
 * and EsirConfigurationGeneratorManager then refuses a switch. The default SDC type is parsed from
 * the setup buffer; it feeds the certificate data, Message and DefaultSdcType.
 */
using ESIR_API;
using Albeno.Fiscal.Srb;
using Albeno.Pos.Configuration;
using System;


namespace Albeno.Pos
{
    class VpfrConfigurationGenerator : IEsirConfigurationGenerator
    {
        private CertificateData getCertificateData;
        private readonly string pak;
        private readonly string serial;
        private readonly string vsdcProxyAddress;
        private readonly string vsdcProxyPassword;
        private readonly int vsdcProxyTimeOut;
        private readonly string vsdcProxyUserName;
        private readonly AlbenoFiscalHelperSrb.SDCType tsdcTypeDefault;

        private ISetupConfigurationParser parser;


        internal VpfrConfigurationGenerator()
        {
            pak = Setup.Get(AdditionalConfigurationTags.TAG_VPFR_PAK, string.Empty);
            serial = Setup.Get(AdditionalConfigurationTags.TAG_VPFR_SERIAL, string.Empty);
            vsdcProxyAddress = Setup.Get(AdditionalConfigurationTags.TAG_VPFR_PROXY, string.Empty);
            vsdcProxyPassword = Setup.Get(AdditionalConfigurationTags.TAG_VPFR_PROXY_PASSWORD, string.Empty);
            // When the setting is absent, the proxy timeout defaults to 60, while the string
            // settings default to empty.
            vsdcProxyTimeOut = Setup.Get(AdditionalConfigurationTags.TAG_VPFR_TIMEOUT, 60);
            vsdcProxyUserName = Setup.Get(AdditionalConfigurationTags.TAG_VPFR_PROXY_USER, string.Empty);         

            parser = new SetupConfigurationParser();
            string tsdcTypeDefaultComunication = parser.ValidateBuffer(AdditionalConfigurationTags.TAG_VPFR_SDCTypeDefault);
            // This must run before Validate, which copies tsdcTypeDefault into the certificate
            // data. If parsing fails, the field takes the enum's zero value.
            Enum.TryParse<AlbenoFiscalHelperSrb.SDCType>(tsdcTypeDefaultComunication, out tsdcTypeDefault);
            Validate();
        }

        private void Validate()
        {
            // Both PAK and serial must be non-empty. The proxy fields may be empty and are copied
            // as they are.
            if (!string.IsNullOrEmpty(pak) && !string.IsNullOrEmpty(serial))
            {
                getCertificateData = new CertificateData();
                getCertificateData.Pak = pak;
                getCertificateData.Serial = serial;
                getCertificateData.VsdcProxyAddress = vsdcProxyAddress;
                getCertificateData.VsdcProxyTimeOut = vsdcProxyTimeOut;
                getCertificateData.VsdcProxyUserName = vsdcProxyUserName;
                getCertificateData.VsdcProxyPassword = vsdcProxyPassword;
                getCertificateData.SDCTypeDefault = this.tsdcTypeDefault;               
            }
        }

        public CertificateData GetCertificateData
        {
            get
            {
                return this.getCertificateData;
            }
        }

        public string Message
        {
            get
            {
               return FiscalHelperSrbStatus.GetSDCTypeInitializationMessageParameter(this.tsdcTypeDefault);
            }
        }

        public AlbenoFiscalHelperSrb.SDCType DefaultSdcType
        {
            get { return this.tsdcTypeDefault; }
        }
    }
}
