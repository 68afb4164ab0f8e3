/*
 * Converts a transaction-reject reply into an AuthorisationResult carrying only a status. A null
 * message or one flagged with an error yields an empty response and error text. A well-formed
 * reply becomes Success when the terminal reports the transaction as rejected, and Rejected when
 * it does not. Success therefore means the reject command worked, not that a payment was approved.
 */
using System;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class ResponseManagerTransactionReject : IResponseManager
    {
        private readonly ePayTransactionRejectResponse message;

        public ResponseManagerTransactionReject(ePayTransactionRejectResponse message)
        {
            this.message = message;
        }

        public AuthorisationResult Result()
        {
            string errorInfo;

            try
            {
                EpLogger.Log.Debug("ePayTransactionRejectResponse convert message method has been called.");

                if (message == null)
                {
                    errorInfo = "Null message has been received. Throwing an exception with the synchronization manager.";
                    EpLogger.Log.Debug(errorInfo);
                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // The error flag takes precedence over WasRejected, so a failed exchange produces
                // error text rather than a status.
                if (message.HasErrorOccured)
                {
                    errorInfo = ErrorReasonManager.Reason(message);
                    EpLogger.Log.Warn(string.Format("ePayTransactionRejectResponse convert message refurned flag HasErrorOccured = true. Reason for error: {0}", errorInfo));

                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                var journalMessage = new AuthorisationResponse();

                // Here Rejected means the reject request itself did not take effect; ResponseError
                // stays null in this case, so callers must check the status.
                if (!message.WasRejected)
                {
                    EpLogger.Log.WarnFormat("AuthorisationResponse [ResponseManagerTransactionReject]. Setting responseStatus to Rejected. TransactionDetails value was Rejected");
                    journalMessage.ResponseStatusType = CommandResponseStatusType.Rejected;
                }
                else
                {
                    EpLogger.Log.Debug("Setting ResponseStatus to Success [ResponseManagerTransactionReject].");
                    journalMessage.ResponseStatusType = CommandResponseStatusType.Success;

                    EpLogger.Log.Debug("Reading response into AuthorizationResponse object [ResponseManagerTransactionReject].");
                }
                return new AuthorisationResult(journalMessage);
            }
            catch (Exception ex)
            {
                // Exceptions become text from the inner exception, returned with a blank response.
                errorInfo = string.Format("ResponseManagerTransactionReject convert message has thrown an exception." +
                                          "[ResponseStatusType = CommandResponseStatusType.Rejected]. Exception = {0}", ex.InnerException);
            }
            return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
        }
    }
}
