/*
 * Maps the loyalty service's cancel-payment reply onto LoyaltyCardCancelPaymentResponse, copying
 * result code, status, transaction id, account summary and the IsOK flag. When IsOK is false it
 * writes one debug line with the status description, error code and error message. That logging
 * sits in its own try block, so an exception raised while building the log line is itself logged
 * and dropped, and the converted object is still returned.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System;
    using Albeno.Pos.SCO;
    using IxdaTia;

    internal class LoyaltyCardCancelPaymentResponseConverter
    {
        /// <summary>
        /// Static and stateless. responce must not be null, because its fields are read in the
        /// initializer before any check.
        /// </summary>
        internal static LoyaltyCardCancelPaymentResponse Convert(TelmeTec.ResponseCancelPayment responce)
        {
            var loyaltyCardCancelPaymentResponse = new LoyaltyCardCancelPaymentResponse
                                                       {
                                                           ResultCode = responce.resultCode,
                                                           Status = responce.status,
                                                           TransactionId = responce.transactionId,
                                                           AccountSummary = responce.accountSummary,
                                                           IsOK = responce.IsOK
                                                       };

            // The check runs on the copied flag, so the object is fully built before any logging
            // starts.
            if (!loyaltyCardCancelPaymentResponse.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (loyaltyCardCancelPaymentResponse.Status != null)
                    {
                        // A null description becomes empty and trailing white space is trimmed, so
                        // a status of "Declined   " is logged as "Declined".
                        statusDescriptionAsText = loyaltyCardCancelPaymentResponse.Status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd();
                    }
                    // Null or empty error fields stay as empty strings, so every placeholder in
                    // the format string gets a value.
                    if(!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if(!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardCancelPaymentResponseConverter checking ResponseCancelPayment result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch(Exception ex)
                {
                    // The exception is swallowed after logging, so a fault in diagnostics cannot
                    // lose the converted response.
                    OnLogger.OnDebugLog("LoyaltyCardCancelPaymentResponseConverter checking ResponseCancelPayment result, Exception has been thrown", ex);    
                }
            }
            // A failed reply is returned just like a successful one. Nothing is thrown for it, and
            // failure shows only through IsOK and the copied result fields.
            return loyaltyCardCancelPaymentResponse;
        }
    }
}
