/*
 * Builds the extra receipt data for a receipt item type. The GiftCard type gives a
 * GiftCardDataOnReceiptItem holding the data string as its tag and the EFT data, and any other
 * type gives null.
 */
namespace Albeno.Pos.UI.Forms
{
    class AdditionalDataOnReceiptItemTypeFactory
    {
        public static IAdditionalDataOnReceiptItem Create(AdditionalDataOnReceiptItemType additionalDataOnReceiptItemType, string data, EftTransactionDataReceived eftTransactionData)
        {
            switch (additionalDataOnReceiptItemType)
            {
                case AdditionalDataOnReceiptItemType.GiftCard:
                    {
                        return new GiftCardDataOnReceiptItem(data, eftTransactionData);
                    }
            }

            return null;
        }
    }
}
