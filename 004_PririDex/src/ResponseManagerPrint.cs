/*
 * Converts a reprint reply into an AuthorisationResult. The base message is checked for null and
 * for its error flag, then narrowed to the print reply type. The original transaction response
 * wrapped inside is mapped by the shared converter. Each failing step returns an empty response
 * with explanatory text, so callers see ResponseError rather than an exception.
 */
using System;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class ResponseManagerPrint : IResponseManager
    {
        private readonly ePayResponseBaseEx message;

        public ResponseManagerPrint(ePayResponseBaseEx message)
        {
            this.message = message;
        }

        public AuthorisationResult Result()
        {
            string errorInfo;

            try
            {
                EpLogger.Log.Debug("ePayResponseBaseEx convert message method has been called.");

                if (message == null)
                {
                    errorInfo = "Null message has been received. Throwing an exception with the synchronization manager.";
                    EpLogger.Log.Debug(errorInfo);
                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                if (message.HasErrorOccured)
                {
                    errorInfo = ErrorReasonManager.Reason(message);
                    EpLogger.Log.Warn(string.Format("ePayResponseBaseEx convert message refurned flag HasErrorOccured = true. Reason for error: {0}", errorInfo));

                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // The field is typed as the base message, so a reply of another type passes the
                // checks above and is turned away here instead.
                var responseMessage = message as ePayPrintResponse;
                if (responseMessage == null)
                {
                    errorInfo = "Message parameter cast ePayPrintResponse returned null. Response status type = Rejected"; ;

                    EpLogger.Log.Warn(
                        string.Format(
                            "ePayPrintResponse cast has returned NULL. Throwing an exception with the synchronization manager. [{0}]",
                                        errorInfo));

                    return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
                }

                // The wrapped response is cast to ePayTrRsp; a different type throws
                // InvalidCastException, which the catch below turns into error text. False is
                // passed as the confirmed flag, unlike the copy-last path, which reads it from the
                // reply.
                IAuthorisationResponse journalMessage = AuthorizationResponseConverter.Convert((ePayTrRsp)responseMessage.ActualResponse, false);

                return new AuthorisationResult(journalMessage);
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("ePayResponseBaseEx convert message has thrown an exception." +
                                        "[ResponseStatusType = CommandResponseStatusType.Rejected]. Exception = {0}", ex.InnerException);
            }
            return new AuthorisationResult(new AuthorisationResponse(), errorInfo);
        }
    }
}
