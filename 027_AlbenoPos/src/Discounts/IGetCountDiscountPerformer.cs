/*
 * AskForCount takes that buffer parameter and the receipt total and returns a decimal.
 */
namespace Albeno.Pos.Discounts {
    internal interface IGetCountDiscountPerformer {

        decimal AskForCount(IGetBufferDiscountPerformerParameter buffer, decimal totalReceipt);

    }
}
