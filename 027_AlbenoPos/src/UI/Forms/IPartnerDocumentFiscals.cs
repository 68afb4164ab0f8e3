using Albeno.Pos;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The fiscal side of a partner document: an advance fiscal manager, receipt fiscal parameters,
    /// an Errors value, and printing a slip for a draft.
    /// </summary>
    internal interface IPartnerDocumentFiscals
    {
        IAdvanceFiscalManager AdvancedFiscalManager { get; }
        ReceiptFiscalParameter ReceiptFiscalParameters { get; }
        Errors Error { get; }
        void PrintSlip(Draft draft);
    }
}
