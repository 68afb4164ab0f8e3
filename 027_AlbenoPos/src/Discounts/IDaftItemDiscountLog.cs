/*
 * Add takes no arguments, so what it records is held by the implementation.
 */
namespace Albeno.Pos.Discounts {
    internal interface IDaftItemDiscountLog{
        void Add();
    }
}
