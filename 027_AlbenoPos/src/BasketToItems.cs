/*
 * Lets basket items adjust a receipt record and receipt item; BasketToItemsBlank leaves both
 * unchanged.
 */
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos
{
    interface IBasketToItems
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
