namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Extra data for a receipt item: a tag, its data kind, and the EFT transaction data received.
    /// </summary>
    internal interface IAdditionalDataOnReceiptItem
    { 
        string Tag { get; }
        AdditionalDataOnReceiptItemType AdditionalDataOnReceiptItemType { get; }
        EftTransactionDataReceived EftTransactionData { get; }
    }
}
