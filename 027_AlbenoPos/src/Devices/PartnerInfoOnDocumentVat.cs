/*
 * Builds PartnerInfo from the partner proxy it was created with. Each Get rechecks the proxy chain
 * down to PartnerInfo.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.UI.Forms;

    /// <summary>
    /// Informacije o partneru na fiskalnom racunu.
    /// </summary>
    internal class PartnerInfoOnDocumentVat : IPartnerInfoOnDocument
    {
        private PartnersProxy partnerProxy = null;

        internal PartnerInfoOnDocumentVat(PartnersProxy partnerProxy)
        {
            this.partnerProxy = partnerProxy;
        }

        public PartnerInfo Get()
        {
            PartnerInfo partnerInfo = null;
            try
            {
                // Get returns null if any link in the chain is null at the time of the call. It
                // also returns null, instead of throwing, if constructing PartnerInfo fails.
                if (partnerProxy != null &&
                    partnerProxy.PartnersResultProxy != null &&
                    partnerProxy.PartnersResultProxy.Result != null &&
                    partnerProxy.PartnersResultProxy.Result.PartnerInfo != null)
                {
                    partnerInfo = new PartnerInfo(partnerProxy); 
                }
            }
            catch
            {
                partnerInfo = null;
            }

            return partnerInfo;
        }
    }
}
