namespace Albeno.Pos
{
    /// <summary>
    /// Log types LogOnPos writes to the till timeline (the log type of sp_InsertLogPosTimeline) for
    /// its own entries; the event code goes with it as an ILogOnPosType. The values are the ones
    /// the callers pass as plain numbers for the same entries: 20 for item input (21 and 22 for
    /// scale items), 50 for non-fiscal documents, 111 for a loyalty card input and 1000 for the end
    /// of a receipt.
    /// </summary>
    internal enum LogOnPosType : short
    {
        ItemInput = 20,
        Document = 50,
        LoyaltyScan = 111,
        ReceiptEnd = 1000
    }
}
