/*
 * Links a document to a receipt. It exposes a link string, the KorId, FiskalniBrojRacuna and
 * FiskalniRedniBroj values, a receipt GUID that ReceiptGuidSetter sets and that is read back as a
 * string, and a parameter helper.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    internal interface IWposDocument2ReceiptLink
    {
        string GetLink { get; }
        int KorId { get; }
        string FiskalniBrojRacuna { get; }
        int FiskalniRedniBroj { get; }
        string ReceiptGuidString { get; }
        void ReceiptGuidSetter(Guid guidReceipt);
        IParameterHelperRawManager ParameterHelpManager { get; }
    }
}
