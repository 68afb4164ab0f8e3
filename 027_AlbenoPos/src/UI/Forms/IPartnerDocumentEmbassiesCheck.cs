using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Checks whether a partner's document type is allowed and returns Errors.
    /// </summary>
    internal interface IPartnerDocumentEmbassiesCheck
    {
        Errors AllowDocumentType(PartnerInfo partnerInfo);
    }
}
