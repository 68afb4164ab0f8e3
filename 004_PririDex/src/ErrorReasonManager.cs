/*
 * Turns the error part of several ePay reply types into one log text made of the reason name, its
 * numeric value and the error code.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    /// <summary> 
    /// Error message manager.
    /// </summary>
    internal class ErrorReasonManager
    {
        /// <summary>
        /// Each overload reads ErrorMessage, so a reply without one throws NullReferenceException.
        /// </summary>
        internal static string Reason(ePayResponseBaseEx message)
        {
            return GetMessage(message.ErrorMessage.Reason, message.ErrorMessage.Code);
        }

        internal static string Reason(ePayTransactionConfirmResponse message)
        {
            return GetMessage(message.ErrorMessage.Reason, message.ErrorMessage.Code);
        }

        internal static string Reason(ePayTransactionRejectResponse message)
        {
            return GetMessage(message.ErrorMessage.Reason, message.ErrorMessage.Code);
        }

        internal static string Reason(ePayDailyClosingResponse message)
        {
            return GetMessage(message.ErrorMessage.Reason, message.ErrorMessage.Code);
        }

        private static string GetMessage(ePayErrorMsg.ErrorReason errorReason, int code)
        {
            // For example, a reason named R with value 3 and code 12 gives "ErrorReason: R [3],
            // Code: 12".
            return string.Format("ErrorReason: {0} [{1}], Code: {2}", errorReason, (int)errorReason, code);
        }
    }
}
