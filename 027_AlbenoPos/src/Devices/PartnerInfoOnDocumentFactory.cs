/*
 * Chooses how partner data goes on a document. It uses the VAT variant when the proxy and every
 * link down to PartnerInfo are non-null. Otherwise it uses the null variant, which is also the
 * result if reading that chain throws.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.UI.Forms;

    internal class PartnerInfoOnDocumentFactory
    {
        internal IPartnerInfoOnDocument Create(PartnersProxy partnerProxy)
        {
            // Defaulting to the null variant means every path, including an exception, returns a
            // usable object and never null.
            IPartnerInfoOnDocument partnerInfoOnDocument = new PartnerInfoNull();
            try
            {
                if (partnerProxy != null &&
                    partnerProxy.PartnersResultProxy != null &&
                    partnerProxy.PartnersResultProxy.Result != null &&
                    partnerProxy.PartnersResultProxy.Result.PartnerInfo != null)
                {
                    partnerInfoOnDocument = new PartnerInfoOnDocumentVat(partnerProxy);
                }
                
            }
            catch
            {
                partnerInfoOnDocument = new PartnerInfoNull();
            }

            return partnerInfoOnDocument;
        }
    }
}
