/*
 * Returns a decimal for a ReceiptRecord.
 */
namespace Albeno.Pos.Discounts {
    internal interface IGetNominalPriceOnItemWithRegularDiscount {
        decimal FoundedValue(ReceiptRecord receiptRecord);
    }
}
