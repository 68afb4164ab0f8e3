/*
 * Wraps one draft item; Add asks that same item to log a discount entry for itself at its fiscal
 * price.
 */
namespace Albeno.Pos.Discounts
{
    internal class DaftItemDiscountLog : IDaftItemDiscountLog
    {
        private readonly DraftItem item;

        internal DaftItemDiscountLog(DraftItem item)
        {
            this.item = item;
        }

        public void Add()
        {
            item.AddDaftItemDiscountLog(item, item.Fiscal.Price, string.Empty);
        }
    }
}
