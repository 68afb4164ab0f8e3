/*
 * Result of a loyalty card payment, carrying the service's transaction items.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using IxdaTia;

    public class LoyaltyCardPaymentResponse : LoyaltyCardInfoResponse
    {
        internal TelmeTec.TRANSACTION_ITEM_INPUT[] TransactionItems { get; set; }
    }
}
