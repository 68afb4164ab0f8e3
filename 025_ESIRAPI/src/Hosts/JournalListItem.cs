using System;
using System.Collections.Generic;

namespace ESIR_API.Hosts
{
    /// <summary>
    /// Upisani račun iz žurnala: tekst žurnala, zahtev (payload) i QR kod, i reference za kopiju.
    /// </summary>
    public class JournalListItem
    {
        public string JIKR_DokumentReference { get; set; }
        public DateTime DateTimeReference { get; set; }
        public string InvoiceNo { get; set; }
        public string Journal { get; set; }
        public string Payload { get; set; }
        public string VerifyUrl { get; set; }
        public string VerificationQrCode { get; set; }
        public IList<string> NonFiscalText { get; set; }
    }
}
