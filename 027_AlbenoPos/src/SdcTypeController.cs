/*
 * Decides whether an SDC type change may go ahead. It rereads the current and default SDC types
 * from the setup buffer on every call, and asks a newly built VpfrConfigurationGenerator, through
 * EsirConfigurationGeneratorManager, whether switching is allowed.
 */
using Albeno.Fiscal.Srb;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
namespace Albeno.Pos {
    class SdcTypeController {
        private AlbenoFiscalHelperSrb.SDCType sdcType = AlbenoFiscalHelperSrb.SDCType.SYVEREL;
        private AlbenoFiscalHelperSrb.SDCType sdcTypeDefault = AlbenoFiscalHelperSrb.SDCType.SYVEREL;

        private ISetupConfigurationParser parser;

        internal SdcTypeController() {
            parser = new SetupConfigurationParser();
        }

        private void OnInitialize() {
            string viewSdcType = parser.ValidateBuffer(PosConfigurationSetupFlags.C_GET_SDCType);
            string tsdcTypeDefault = parser.ValidateBuffer(AdditionalConfigurationTags.TAG_VPFR_SDCTypeDefault);
 
            // If parsing fails, TryParse sets its out value to the enum's zero value. The field
            // initializers therefore never survive a call to OnInitialize.
            System.Enum.TryParse<AlbenoFiscalHelperSrb.SDCType>(viewSdcType, out sdcType);
            System.Enum.TryParse<AlbenoFiscalHelperSrb.SDCType>(tsdcTypeDefault, out sdcTypeDefault);
        }

        /// <summary>
        /// Returns true only when all three hold: the Vpfr generator has certificate data (both PAK
        /// and serial are set), offline is true, and the current type equals the configured
        /// default. Every other combination returns false.
        /// </summary>
        internal bool ChangeSdcType(bool offline) {
            OnInitialize();
            IEsirConfigurationGenerator vpfrConfigurationGenerator = new VpfrConfigurationGenerator();
            EsirConfigurationGeneratorManager vpfrConfigurationManager = new EsirConfigurationGeneratorManager(vpfrConfigurationGenerator);
			
            if (vpfrConfigurationManager.AllowSwitch()) {
                if (offline && sdcType == sdcTypeDefault) {
                    return true;
                }
            } 
            return false;            
        }
    }
}
