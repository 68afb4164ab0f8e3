/*
 * Holds one line's applied discount amount with its item id and loyalty flag;
 * TradeItemReceiptModifier sums these Amounts for its report.
 */
namespace Albeno.Pos.Discounts
{
    internal class ItemsDiscount
    {
        internal ItemsDiscount(int idItem, decimal amount, bool isLoyalty)
        {
            IdItem = idItem;
            Amount = amount;
            IsLoyalty = isLoyalty;
        }

        internal int IdItem { get; set; }
        internal decimal Amount { get; set; }
        internal bool IsLoyalty { get; set; }
    }


}
