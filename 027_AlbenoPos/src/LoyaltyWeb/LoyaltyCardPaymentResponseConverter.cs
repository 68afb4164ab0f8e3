/*
 * Maps the loyalty service's payment reply onto LoyaltyCardPaymentResponse, copying result code,
 * status, transaction id, account summary and IsOK. A failed reply is written to the debug log
 * with its trimmed status description, error code and message, and any exception in that step is
 * logged and dropped.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System;
    using Albeno.Pos.SCO;
    using IxdaTia;

    internal class LoyaltyCardPaymentResponseConverter
    {
        /// <summary>
        /// responce must not be null, since its fields are read before any check. The method keeps
        /// no state between calls.
        /// </summary>
        internal static LoyaltyCardPaymentResponse Convert(TelmeTec.ResponsePayment responce)
        {
            var loyaltyCardPaymentResponse = new LoyaltyCardPaymentResponse
            {
                ResultCode = responce.resultCode,
                Status = responce.status,
                TransactionId = responce.transactionId,
                AccountSummary = responce.accountSummary,
                IsOK = responce.IsOK
            };

            if (!loyaltyCardPaymentResponse.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (loyaltyCardPaymentResponse.Status != null)
                    {
                        // A null description is treated as empty, and trailing white space is
                        // dropped before logging.
                        statusDescriptionAsText = loyaltyCardPaymentResponse.Status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd();
                    }
                    if(!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if(!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardPaymentResponseConverter checking ResponsePayment result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch(Exception ex)
                {
                    // Swallowed after logging, so the caller still receives the converted object.
                    OnLogger.OnDebugLog("LoyaltyCardPaymentResponseConverter checking ResponsePayment result, Exception has been thrown", ex);    
                }
            }
            // The caller learns of failure only from IsOK and the copied fields.
            return loyaltyCardPaymentResponse;
        }
    }
}
