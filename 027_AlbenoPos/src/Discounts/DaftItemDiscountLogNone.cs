/*
 * An IDaftItemDiscountLog whose Add does nothing, for checks that only need an answer.
 */
namespace Albeno.Pos.Discounts
{
    class DaftItemDiscountLogNone : IDaftItemDiscountLog
    {
        public void Add()
        {
            //do nothing
        }
    }
}
