/*
 * Copies the service's reverse-transaction reply, including error code, message, result code and
 * HTTP status, onto LoyaltyCardReverseTransactionResponse. It attaches a
 * GenerateVirtualReceiptHelper built with its parameterless constructor, so no receipt data is
 * passed in.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System;
    using IxdaTia;

    internal class LoyaltyCardReverseTransactionResponseConverter
    {
        internal static LoyaltyCardReverseTransactionResponse Convert(TelmeTec.ResponseReverseTransaction responce)
        {
            // Unlike the other converters, a failed reply is not logged here. Failure shows only
            // through IsOK and the copied error fields.
            var loyaltyCardReverseTransactionResponse = new LoyaltyCardReverseTransactionResponse
            {
                ErrorCode = responce.errorCode,
                ErrorMessage = responce.errorMessage,
                ResultCode = responce.resultCode,
                HttpStatusCode = responce.httpStatusCode,
                TransactionId = responce.transactionId,
                IsOK = responce.IsOK,
                Status = responce.status,
                VirtualReceiptHelper = new GenerateVirtualReceiptHelper()
            };
            return loyaltyCardReverseTransactionResponse;
        }
    }
}
