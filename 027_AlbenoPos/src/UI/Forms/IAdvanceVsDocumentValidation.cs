using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Validates an advance against a document and returns Errors.
    /// </summary>
    internal interface IAdvanceVsDocumentValidation
    {
        Errors Validate();
    }
}
