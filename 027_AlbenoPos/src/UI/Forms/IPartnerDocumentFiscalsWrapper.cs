using Albeno.Pos;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    internal interface IPartnerDocumentFiscalsWrapper
    { 
        /// <summary>
        /// Produces an IPartnerDocumentFiscals from partner info, a basket and a draft.
        /// </summary>
        IPartnerDocumentFiscals ManageFiscals(PartnerInfo partnerInfo, Albeno.Pos.Basket basket, Draft draft);
    }
}
