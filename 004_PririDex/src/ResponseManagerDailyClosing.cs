/*
 * Converts a day-closing reply into an AuthorisationResult. A null message or one flagged with an
 * error yields an empty response with error text. Otherwise no transaction fields are copied from
 * the reply, and the result is a fresh response marked Success.
 */
using System;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class ResponseManagerDailyClosing : IResponseManager
    {
        private readonly ePayDailyClosingResponse message;

        public ResponseManagerDailyClosing(ePayDailyClosingResponse message)
        {
            this.message = message;
        }

        public AuthorisationResult Result()
        {
            string errorInfo;

            try
            {
                EpLogger.Log.Debug("ePayDailyClosingResponse convert message method has been called.");

                if (message == null)
                {
                    errorInfo = "Null message has been received. Throwing an exception with the synchronization manager.";
                    EpLogger.Log.Debug(errorInfo);
                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // ErrorReasonManager builds the error text from the message, and the warning is
                // logged before returning.
                if (message.HasErrorOccured)
                {
                    errorInfo = ErrorReasonManager.Reason(message);
                    EpLogger.Log.Warn(string.Format("ResponseManagerBaseEx convert message refurned flag HasErrorOccured = true. Reason for error: {0}", errorInfo));

                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // Only the status is set; every other field keeps whatever AuthorisationResponse
                // gives it on construction.
                var journalMessage = new AuthorisationResponse();

                EpLogger.Log.Debug("Setting ResponseStatus to Success.");
                journalMessage.ResponseStatusType = CommandResponseStatusType.Success;

                EpLogger.Log.Debug("Reading response into AuthorizationResponse object.");

                return new AuthorisationResult(journalMessage);
            }
            catch (Exception ex)
            {
                // Any exception becomes error text built from its inner exception, returned with a
                // blank response.
                errorInfo = string.Format("ResponseManagerTransactionReject convert message has thrown an exception." +
                                          "[ResponseStatusType = CommandResponseStatusType.Rejected]. Exception = {0}", ex.InnerException);
            }
            return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
        }
    }
}
