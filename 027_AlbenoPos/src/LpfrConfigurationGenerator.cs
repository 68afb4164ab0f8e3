/*
 * A configuration generator fixed on SYVEREL. It reports that type as its default and in its
 * message, and it never supplies certificate data.
 */
using ESIR_API;
using Albeno.Fiscal.Srb;
using Albeno.Pos.Configuration;

namespace Albeno.Pos {
    class LpfrConfigurationGenerator : IEsirConfigurationGenerator {

        /// <summary>
        /// Always null, so EsirConfigurationGeneratorManager.AllowSwitch returns false for this
        /// generator.
        /// </summary>
        public CertificateData GetCertificateData {
            get {
                return null;
            }
        }

        public string Message {
            get {
                return FiscalHelperSrbStatus.GetSDCTypeInitializationMessageParameter(AlbenoFiscalHelperSrb.SDCType.SYVEREL);
            }
        }
               
        public AlbenoFiscalHelperSrb.SDCType DefaultSdcType {
            get {
                return AlbenoFiscalHelperSrb.SDCType.SYVEREL;
            }
        }
    }
}
