/*
 * Holds the tag string and EFT transaction data for a gift-card line on a receipt, both fixed at
 * construction, and always reports its kind as GiftCard. AdditionalDataOnReceiptItemTypeFactory
 * creates it from the receipt data string.
 */
namespace Albeno.Pos.UI.Forms
{
    class GiftCardDataOnReceiptItem : IAdditionalDataOnReceiptItem
    {
        private readonly EftTransactionDataReceived eftTransactionData;
        private readonly string tag = string.Empty;

        internal GiftCardDataOnReceiptItem(string tag, EftTransactionDataReceived eftTransactionData) 
        {
            this.tag = tag;
            this.eftTransactionData = eftTransactionData;
        }

        public string Tag { get { return tag; } }
        public EftTransactionDataReceived EftTransactionData { get { return eftTransactionData; } }
        public AdditionalDataOnReceiptItemType AdditionalDataOnReceiptItemType { get { return AdditionalDataOnReceiptItemType.GiftCard; } }

    }
}
