/*
 * Result of setting a loyalty transaction, carrying the reply's transaction items.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using IxdaTia;

    public class LoyaltyCardSetTransactionResponse : LoyaltyCardInfoResponse
    {
        internal TelmeTec.TRANSACTION_ITEM_INPUT[] TransactionItems { get; set; }
    }
}
