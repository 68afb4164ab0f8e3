using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The Serbian (ESIR) record of an advance document fiscalised or voided on AdvanceFiscals,
    /// handed to IServer.AdvancesFiscalsFinish: the document, the fiscal service's answer (invoice
    /// number, verification URL, journal, request) and the cashier and till that did it.
    /// </summary>
    internal class AdvancesFiscalsFinishRS : IAdvancesFiscalsFinish
    {
        private readonly int sifraPreduzeca;
        private readonly int jezikId;
        private readonly int korId;
        private readonly int brojKase;
        private readonly long fkDokument;
        private readonly string dodatniPodatak;
        private readonly string verzijaEsir;
        private readonly string referenceInvoiceNumber;
        private readonly string verificationUrl;
        private readonly int fkSt726;
        private readonly decimal totalDokumenta;
        private readonly string journal;
        private readonly string payLoadRequest;
        private readonly string refNo;
        private readonly string refDate;
        private readonly ProcessAdvancesType model;
        private readonly DateTime? datumVremeUplateAvansa;

        public AdvancesFiscalsFinishRS(int sifraPreduzeca, int jezikId, long korId, int brojKase, long fkDokument, string dodatniPodatak, string verzijaEsir,
            string referenceInvoiceNumber, string verificationUrl, int fkSt726, decimal totalDokumenta, string journal, string payLoadRequest,
            string refNo, string refDate, ProcessAdvancesType model, DateTime? datumVremeUplateAvansa)
        {
            this.sifraPreduzeca = sifraPreduzeca;
            this.jezikId = jezikId;
            this.korId = (int)korId;
            this.brojKase = brojKase;
            this.fkDokument = fkDokument;
            this.dodatniPodatak = dodatniPodatak;
            this.verzijaEsir = verzijaEsir;
            this.referenceInvoiceNumber = referenceInvoiceNumber;
            this.verificationUrl = verificationUrl;
            this.fkSt726 = fkSt726;
            this.totalDokumenta = totalDokumenta;
            this.journal = journal;
            this.payLoadRequest = payLoadRequest;
            this.refNo = refNo;
            this.refDate = refDate;
            this.model = model;
            this.datumVremeUplateAvansa = datumVremeUplateAvansa;
        }

        public int SifraPreduzeca { get { return sifraPreduzeca; } }
        public int JezikId { get { return jezikId; } }
        public int KorId { get { return korId; } }
        public int BrojKase { get { return brojKase; } }
        public long FkDokument { get { return fkDokument; } }
        public string DodatniPodatak { get { return dodatniPodatak; } }
        public string VerzijaEsir { get { return verzijaEsir; } }
        public string ReferenceInvoiceNumber { get { return referenceInvoiceNumber; } }
        public string VerificationUrl { get { return verificationUrl; } }
        public int FkSt726 { get { return fkSt726; } }
        public decimal TotalDokumenta { get { return totalDokumenta; } }
        public string Journal { get { return journal; } }
        public string PayLoadRequest { get { return payLoadRequest; } }
        public string RefNo { get { return refNo; } }
        public string RefDate { get { return refDate; } }
        public ProcessAdvancesType Model { get { return model; } }
        public DateTime? DatumVremeUplateAvansa { get { return datumVremeUplateAvansa; } }
    }
}
