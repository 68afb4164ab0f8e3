/*
 * Get supplies a PartnerInfo, the same type that IFiscalizationHelper.OnInit receives.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.UI.Forms;

    internal interface IPartnerInfoOnDocument {
        PartnerInfo Get();
    }
}
