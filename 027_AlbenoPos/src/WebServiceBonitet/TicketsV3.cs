using System;

namespace WebServiceBonitet
{
    /// <summary>
    /// The service's TicketV3 answer for one partner: its standing and its current documents, or
    /// the error that stood in their way.
    /// </summary>
    [Serializable]
    public class TicketsV3
    {
        public Current[] Currents { get; set; }
        public TicketV3 Ticket { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// One of the partner's current documents in the TicketV3 answer.
    /// </summary>
    [Serializable]
    public class Current
    {
        public int Count { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Ptr { get; set; }
    }
}
