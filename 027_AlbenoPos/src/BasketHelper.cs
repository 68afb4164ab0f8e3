/*
 * Declares hooks for logging a basket item's discount and for adjusting a receipt item from a
 * record; BasketToItemsBlank implements the second hook as a no-op.
 */
namespace Albeno.Pos
{
    internal interface IBasketItemDiscountLog
    {
        void DiscountLog(Basket.Item item);
    }

    internal interface IBasketToItems
    {
        void Modify(ReceiptRecord record, ReceiptItem receiptItem);
    }

    class BasketToItemsBlank : IBasketToItems
    {
        public void Modify(ReceiptRecord record, ReceiptItem receiptItem)
        {
        }
    }
}
