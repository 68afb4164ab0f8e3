/*
 * Read-only buffer string, decimal threshold and tag.
 */
namespace Albeno.Pos.Discounts {
    internal interface IGetBufferDiscountPerformerParameter{
        string Buffer { get; }
        decimal Threshold { get; }
        string Tag { get; }

    }
}
