namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Only gift card data is defined.
    /// </summary>
    internal enum AdditionalDataOnReceiptItemType
    { 
        GiftCard = 0,
        /// <summary>
        /// A line paid through the terminal when it was added (the gift card line).
        /// </summary>
        Payment = GiftCard
    }
}
