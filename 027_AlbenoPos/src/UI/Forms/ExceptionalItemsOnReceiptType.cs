namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Exceptional receipt items; GiftCardItem is 0, so None, at 1, is not the default value.
    /// </summary>
    internal enum ExceptionalItemsOnReceiptType
    { 
        GiftCardItem = 0,
        None = 1
    }
}
