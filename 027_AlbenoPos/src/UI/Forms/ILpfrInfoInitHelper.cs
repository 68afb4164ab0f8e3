using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Lpfr info as text (certificate check message, unsent document count, earliest fiscalisation
    /// date) plus a dialog result.
    /// </summary>
    internal interface ILpfrInfoInitHelper
    { 
        string MessageCertificateCheck { get; }
        string NumberOfUnsentDocuments { get; }
        string EarliestFiscalisationDate { get; }
        DialogResult Resulter { get; }
    }
}
