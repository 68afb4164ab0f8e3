/*
 * AskForBuffer returns the parameter object carrying Buffer, Threshold and Tag.
 */
namespace Albeno.Pos.Discounts {
    internal interface IGetBufferDiscountPerformer{
        IGetBufferDiscountPerformerParameter AskForBuffer();

    }
}
