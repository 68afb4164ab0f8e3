
/*
 * Records one discount log entry for a draft line, passing the line itself, its current fiscal
 * price and an empty string.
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

        #region IDaftItemDiscountLog Members

        public void Add()
        {
            item.AddDaftItemDiscountLog(item, item.Fiscal.Price, string.Empty);
        }

        #endregion
    }
}
