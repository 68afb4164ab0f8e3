/*
 * An IDaftItemDiscountLog whose Add records nothing.
 */
namespace Albeno.Pos.Discounts
{
    internal class DaftItemDiscountLogNone : IDaftItemDiscountLog
    {
        #region IDaftItemDiscountLog Members

        public void Add()
        {
        }

        #endregion
    }
}
