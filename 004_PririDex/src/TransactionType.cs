/*
 * Transaction kinds carried in a response, with fixed numeric values.
 */
namespace PririDex
{
    public enum TransactionType
    {
        Unknown = 0,
        Sale = 1,
        Refund = 2,
        Void = 6,
        SaleWithCashback = 15
    }
}
