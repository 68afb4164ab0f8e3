using System;

namespace ESIR_API.Hosts
{
    /// <summary>
    /// Jedan red liste žurnala: SelectJournalList vraća po jedan za svaki upisani račun.
    /// Id is the journal row's key; JournalNumber is the receipt number (JIKR) that
    /// SelectJournalList(jikr, ...) finds the whole entry by.
    /// </summary>
    public class JournalListHeader
    {
        public int Id { get; set; }
        public string JournalNumber { get; set; }
        public DateTime JournalDateTime { get; set; }
        public string ReceiptNumber { get; set; }
        public decimal ReceiptTotal { get; set; }
        public string InvoiceExtension { get; set; }
    }
}
