/*
 * Wraps an IEsirConfigurationGenerator. It decides whether an SDC type switch is allowed and which
 * type a switch would move to. The generator's DefaultSdcType replaces the field's initial value
 * in the constructor, so the initializer matters only until then.
 */
using Albeno.Fiscal.Srb;

namespace Albeno.Pos {
    class EsirConfigurationGeneratorManager {
        private readonly IEsirConfigurationGenerator vpfrConfigurationGenerator;
        private readonly AlbenoFiscalHelperSrb.SDCType sdcTypeDefault = AlbenoFiscalHelperSrb.SDCType.SYVEREL;

        internal EsirConfigurationGeneratorManager(IEsirConfigurationGenerator vpfrConfigurationGenerator) {
            this.vpfrConfigurationGenerator = vpfrConfigurationGenerator;
            this.sdcTypeDefault = vpfrConfigurationGenerator.DefaultSdcType;
            Albeno.Pos.Logger.Log.Info(string.Format("EsirConfigurationGeneratorManager >> sdcTypeDefault:{0}", this.sdcTypeDefault));
        }

        /// <summary>
        /// A switch is allowed only when the generator supplies certificate data.
        /// LpfrConfigurationGenerator always returns null, so it always yields false here.
        /// </summary>
        internal bool AllowSwitch() {
            if (vpfrConfigurationGenerator.GetCertificateData == null) {
                Albeno.Pos.Logger.Log.Info("IEsirConfigurationGenerator >> AllowSwitch returns false; vpfrConfigurationGenerator.GetCertificateData == null");
                return false;
            }
            return true;
        }
                
        /// <summary>
        /// Returns the opposite of the stored default rather than the default itself. SYVEREL gives
        /// VSDC, and any other value gives SYVEREL.
        /// </summary>
        internal AlbenoFiscalHelperSrb.SDCType SDCTypeDefault {
            get {
                if (sdcTypeDefault == AlbenoFiscalHelperSrb.SDCType.SYVEREL) {
                    return AlbenoFiscalHelperSrb.SDCType.VSDC;
                }
                return AlbenoFiscalHelperSrb.SDCType.SYVEREL;
            }
        }
    }
}
