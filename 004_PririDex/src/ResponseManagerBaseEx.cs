/*
 * Converts a sale or void reply from the ePay library into an AuthorisationResult for the command
 * layer. Result checks the reply in order: null, then the error flag, then whether it is an
 * ePayTransactionResponse with details, and only then converts the details. Each failure returns
 * an empty AuthorisationResponse together with an error text.
 */
using System;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class ResponseManagerBaseEx : IResponseManager
    {
        private readonly ePayResponseBaseEx message;

        public ResponseManagerBaseEx(ePayResponseBaseEx message)
        {
            this.message = message;
        }

        /// <summary>
        /// Exceptions raised inside are caught and returned as an error text, so
        /// ConfirmationCommand sees any failure here as a non-empty ResponseError.
        /// </summary>
        public AuthorisationResult Result()
        {
            string errorMsg;
            try
            {
                EpLogger.Log.Debug("ResponseManagerBaseEx convert message method has been called.");

                if (message == null)
                {
                    errorMsg = "Null message has been received. Throwing an exception with the synchronization manager.";
                    EpLogger.Log.Debug(errorMsg);
                    return new AuthorisationResult(new AuthorisationResponse(), errorMsg);
                }

                if (message.HasErrorOccured == true)
                {
                    errorMsg = ErrorReasonManager.Reason(message);
                    EpLogger.Log.Warn(string.Format("ResponseManagerBaseEx convert message refurned flag HasErrorOccured = true. Reason for error: {0}", errorMsg));

                    return new AuthorisationResult(new AuthorisationResponse(), errorMsg);
                }

                // The constructor accepts any ePayResponseBaseEx, so this cast guards against
                // other reply types. MasterCommunicator passes it only the ePayTransactionResponse
                // from a sale or void.
                ePayTransactionResponse rsp = message as ePayTransactionResponse;
                if (rsp == null || rsp.TransactionDetails == null)
                {
                    errorMsg = "Message parameter cast ePayTransactionResponse returned null. Response status type = Rejected";
                    EpLogger.Log.Warn(string.Format("ePayTransactionResponse cast has returned NULL. Throwing an exception with the synchronization manager. [{0}]", errorMsg));

                    return new AuthorisationResult(new AuthorisationResponse(), errorMsg);
                }

                IAuthorisationResponse result = AuthorizationResponseConverter.Convert(rsp.TransactionDetails, false);

                return new AuthorisationResult(result);
            }
            catch (Exception ex)
            {
                // Only the inner exception is appended; when it is null, the text ends right after
                // "Exception = ".
                errorMsg = "ResponseManagerBaseEx convert message has thrown an exception.[ResponseStatusType = CommandResponseStatusType.Rejected]. Exception = " + ex.InnerException;

                return new AuthorisationResult(new AuthorisationResponse(), errorMsg);
            }
        }
    }
}
