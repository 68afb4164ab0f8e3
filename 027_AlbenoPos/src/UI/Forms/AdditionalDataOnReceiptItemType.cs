namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Kinds of additional receipt item data; GiftCard, at 0, is the only one.
    /// </summary>
    internal enum AdditionalDataOnReceiptItemType
    { 
        GiftCard = 0
    }
}
