/*
 * Converts a transaction-confirmation reply into an AuthorisationResult that carries only a
 * status. Result first screens out a null message and the message's error flag, and each of these
 * gives an empty response with error text. A well-formed reply then becomes Success if the
 * terminal confirmed the transaction and Rejected if it did not. No transaction details are copied
 * from the reply.
 */
using System;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class ResponseManagerTransactionConfirm : IResponseManager
    {
        private readonly ePayTransactionConfirmResponse message;

        public ResponseManagerTransactionConfirm(ePayTransactionConfirmResponse message)
        {
            this.message = message;
        }

        public AuthorisationResult Result()
        {
            string errorInfo;

            try
            {
                EpLogger.Log.Debug("ePayTransactionConfirmResponse convert message method has been called.");

                if (message == null)
                {
                    errorInfo = "Null message has been received. Throwing an exception with the synchronization manager.";
                    EpLogger.Log.Debug(errorInfo);
                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // The error flag is checked before WasConfirmed, so an errored reply yields error
                // text instead of a Rejected status.
                if (message.HasErrorOccured)
                {
                    errorInfo = ErrorReasonManager.Reason(message);
                    EpLogger.Log.Warn(string.Format("ePayTransactionConfirmResponse convert message refurned flag HasErrorOccured = true. Reason for error: {0}", errorInfo));

                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                var journalMessage = new AuthorisationResponse();

                // A valid reply that was not confirmed is not an error: ResponseError stays null,
                // and callers must read ResponseStatusType.
                if (!message.WasConfirmed)
                {
                    EpLogger.Log.WarnFormat("AuthorisationResponse [ResponseManagerTransactionConfirm]. Setting responseStatus to Rejected. TransactionDetails value was Rejected");
                    journalMessage.ResponseStatusType = CommandResponseStatusType.Rejected;
                }
                else
                {
                    EpLogger.Log.Debug("Setting ResponseStatus to Success [ResponseManagerTransactionConfirm].");
                    journalMessage.ResponseStatusType = CommandResponseStatusType.Success;

                    EpLogger.Log.Debug("Reading response into AuthorizationResponse object [ResponseManagerTransactionConfirm].");
                }
                return new AuthorisationResult(journalMessage);
            }
            catch (Exception ex)
            {
                // Exceptions are reduced to text from their inner exception; that text is returned
                // with a blank response.
                errorInfo = string.Format("ePayTransactionConfirmResponse convert message has thrown an exception." +
                                        "[ResponseStatusType = CommandResponseStatusType.Rejected]. Exception = {0}", ex.InnerException);
            }
            return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
        }
    }
}
