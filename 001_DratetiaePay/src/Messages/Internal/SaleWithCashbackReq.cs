/*
 * A sale request encoded with type code 020 instead of 010.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class SaleWithCashbackReq : SaleReq
    {
        public SaleWithCashbackReq()
        {
            TransactionTypeIdentifier = "020";
        }
    }
}
