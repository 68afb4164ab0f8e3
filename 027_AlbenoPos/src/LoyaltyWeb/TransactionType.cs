/*
 * Numbers transaction kinds 1 through 10 in sequence. The values are explicit, so reordering the
 * members leaves them unchanged.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum TransactionType
    {
        LoyaltyTransaction = 1,
        AccountInfo = 2,
        PaymentTransaction = 3,
        Reservation = 4,
        TransferPoints = 5,
        VoidTransaction = 6,
        CustomTransaction = 7,
        InstallmentTransaction = 8,
        EbonTransaction = 9,
        RedemptionPoints = 10
    }
}
