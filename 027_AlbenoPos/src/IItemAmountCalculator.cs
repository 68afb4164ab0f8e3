/*
 * Computes an amount and a price for a loyalty-web SaleItem.
 */
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos
{
    internal interface IItemAmountCalculator
    {
        decimal CalculateAmount(SaleItem sale);
        decimal CalculatePrice(SaleItem sale);
    }
}
