/*
 * Converts a transaction-details reply into an AuthorisationResult. Result checks for a null
 * message, then the message's error flag, and only then maps the stored transaction details. Each
 * failure yields an empty response plus error text instead of an exception.
 */
using System;
using Dratetia.ePay;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class ResponseManagerCopyLast : IResponseManager
    {
        private readonly ePayGetTransactionDetailsResponse message;

        public ResponseManagerCopyLast(ePayGetTransactionDetailsResponse message)
        {
            this.message = message;
        }

        public AuthorisationResult Result()
        {
            string errorInfo;

            try
            {
                EpLogger.Log.Debug("ePayGetTransactionDetailsResponse convert message method has been called.");

                // A null reply still gets a non-null, empty response, so callers only need to
                // inspect ResponseError.
                if (message == null)
                {
                    errorInfo = "Null message has been received. Throwing an exception with the synchronization manager.";
                    EpLogger.Log.Debug(errorInfo);
                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                if (message.HasErrorOccured)
                {
                    errorInfo = ErrorReasonManager.Reason(message);
                    EpLogger.Log.Warn(string.Format("ePayGetTransactionDetailsResponse convert message refurned flag HasErrorOccured = true. Reason for error: {0}", errorInfo));

                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // The second argument tells the converter whether the terminal reports the
                // transaction as confirmed; every other confirm state passes false.
                var journalMessage = AuthorizationResponseConverter.Convert(
                            message.Details.TransactionDetails,
                            message.Details.ConfirmState == TransactionConfirmState.Confirmed);

                return new AuthorisationResult(journalMessage);
            }
            catch (Exception ex)
            {
                // Any failure, including a null Details object, ends here; the text records only
                // the inner exception and is returned without being logged.
                errorInfo = string.Format("ePayGetTransactionDetailsResponse convert message has thrown an exception." +
                                        "[ResponseStatusType = CommandResponseStatusType.Rejected]. Exception = {0}", ex.InnerException);
            }
            return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
        }
    }
}
