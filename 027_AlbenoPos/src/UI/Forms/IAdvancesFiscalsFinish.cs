using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// What the server records when an advance document has been fiscalised or voided
    /// (IServer.AdvancesFiscalsFinish / AdvancesFiscalsFinals): the document, the fiscal service's
    /// answer and who did it.
    /// </summary>
    internal interface IAdvancesFiscalsFinish
    {
        int SifraPreduzeca { get; }
        int JezikId { get; }
        int KorId { get; }
        int BrojKase { get; }
        long FkDokument { get; }
        string DodatniPodatak { get; }
        string VerzijaEsir { get; }
        string ReferenceInvoiceNumber { get; }
        string VerificationUrl { get; }
        int FkSt726 { get; }
        decimal TotalDokumenta { get; }
        string Journal { get; }
        string PayLoadRequest { get; }
        string RefNo { get; }
        string RefDate { get; }
        ProcessAdvancesType Model { get; }
        DateTime? DatumVremeUplateAvansa { get; }
    }
}
