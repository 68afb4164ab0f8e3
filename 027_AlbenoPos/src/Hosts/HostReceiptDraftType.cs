namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// The model Host.Back passes to sp_posGetStavkeRacuna (@DaliKaucije) when a receipt is read
    /// for a refund.
    /// </summary>
    internal static class HostReceiptDraftType
    {
        /// <summary>
        /// Every line of the receipt, deposits included.
        /// </summary>
        internal const int ReceiptBacksAll = 1;
    }
}
