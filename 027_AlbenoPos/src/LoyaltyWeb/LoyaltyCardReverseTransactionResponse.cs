/*
 * Result of reversing a loyalty transaction; adds no members of its own.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using Albeno.Pos.SCO;
    using IxdaTia;

    public class LoyaltyCardReverseTransactionResponse : LoyaltyCardInfoResponse
    {
    }
}
