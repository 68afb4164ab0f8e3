/*
 * Holds one credit-standing record read from the service's Ticket element. TicketsV3Results fills
 * every property and uses zero, false, empty text or the current time when an element is absent.
 */
using System;

namespace WebServiceBonitet
{
    [Serializable]
    public class TicketV3
    {
        public string AuxilaryData_1 { get; set; }
        public string AuxilaryData_2 { get; set; }
        public string AuxilaryData_3 { get; set; }
        public bool Block { get; set; }
        public string BlockDescription { get; set; }
        public string BlockedSAP { get; set; }
        public short BlockType { get; set; }
        public decimal Credit { get; set; }
        public DateTime Date { get; set; }
        public decimal Debit { get; set; }
        public decimal Limit { get; set; }
        public decimal Percent { get; set; }
    }
}
