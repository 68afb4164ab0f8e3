/*
 * Maps the loyalty service's set-transaction reply onto LoyaltyCardSetTransactionResponse, copying
 * transaction id, account period and summary, transaction items, status, HTTP status code and
 * IsOK. A failed reply is written to the debug log with its status description, error code and
 * message, and any exception in that step is logged and dropped. Afterwards, whatever IsOK is, a
 * GenerateVirtualReceiptHelper is built from the reply's digital receipt together with the
 * caller's transaction code and loyalty points, and is attached to the result.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System;
    using Albeno.Pos.SCO;
    using IxdaTia;

    internal class LoyaltyCardSetTransactionResponseConverter
    {
        /// <summary>
        /// transactionCode and loyaltyPoints are not read from the reply; they are passed through
        /// unchanged to the receipt helper. responce must not be null, since its fields are read
        /// before any check.
        /// </summary>
        internal static LoyaltyCardSetTransactionResponse Convert(TelmeTec.ResponseSetTransaction responce, string transactionCode,decimal loyaltyPoints)
        {
            var loyaltyCardSetTransactionResponse = new LoyaltyCardSetTransactionResponse
                                                        {
                                                            TransactionId = responce.transactionId,
                                                            AccountPeriod = responce.accountPeriod,
                                                            AccountSummary = responce.accountSummary,
                                                            TransactionItems = responce.transactionItems,
                                                            Status = responce.status,
                                                            HttpStatusCode = responce.httpStatusCode,
                                                            IsOK = responce.IsOK
                                                        };

            // The failure check uses the copied IsOK, so logging sees the same values the caller
            // will receive.
            if (!loyaltyCardSetTransactionResponse.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (loyaltyCardSetTransactionResponse.Status != null)
                    {
                        // A null description becomes empty, and trailing white space is dropped
                        // before it goes into the log line.
                        statusDescriptionAsText = loyaltyCardSetTransactionResponse.Status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd();
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardSetTransactionResponseConverter checking LoyaltyCardSetTransactionResponse result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch(Exception ex)
                {
                    // Swallowed after logging, so the receipt helper is still built and the result
                    // still returned.
                    OnLogger.OnDebugLog("LoyaltyCardSetTransactionResponseConverter checking LoyaltyCardSetTransactionResponse result, Exception has been thrown", ex);   
                }
            }

            // This runs after the failure branch and also for failed replies, so every result
            // returned from here carries a receipt helper, even when IsOK is false.
            GenerateVirtualReceiptHelper generateVirtualReceiptHelper = new GenerateVirtualReceiptHelper(responce.digitalReceipt, transactionCode,loyaltyPoints);
            loyaltyCardSetTransactionResponse.VirtualReceiptHelper = generateVirtualReceiptHelper;

            return loyaltyCardSetTransactionResponse;
        }
    }
}
