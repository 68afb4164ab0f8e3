using Dratetia.ePay.Messages.Internal;
using System;
namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for daily closing.
    /// </summary>
    public sealed class ePayDailyClosingResponse
    {
        private const string _name = "ePayInterface";

        /// <summary>
        /// Gets whether an error occured.
        /// If this is the case, check <see cref="ErrorMessage" /> to see what the issue was.
        /// </summary>
        public bool HasErrorOccured
        {
            get
            {
                return ErrorMessage != null;
            }
        }

        /// <summary>
        /// Gets any error that occured. Check <see cref="HasErrorOccured"/> to see if there is a error related to this response.
        /// </summary>
        public ePayErrorMsg ErrorMessage { get; private set; }

        /// <summary>
        /// Gets the field from the ePayInterface message that was actually received.
        /// </summary>
        public IePayResponse ActualResponse { get; private set; }

        /// <summary>
        /// Only ePayDailyClosingRsp counts as success; it carries nothing more, so ErrorMessage
        /// stays null and HasErrorOccured is false.
        /// </summary>
        internal ePayDailyClosingResponse(IePayResponse rsp)
        {
            if (rsp == null)
                throw new ArgumentNullException("rsp");

            ActualResponse = rsp;
            if (rsp is ePayErrorMsg)
            {
                ErrorMessage = rsp as ePayErrorMsg;
                return;
            }
            else if (rsp is ePayDailyClosingRsp)
            {
                // Successful daily closing, nothing more to decode.
            }
            else
            {
                ErrorMessage = new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.UnexpectedResponseFromePay);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// Generate a communication failure error.
        /// Util internally only.
        /// </summary>
        internal static ePayDailyClosingResponse CommunicationFailure(bool forced)
        {
            // forced picks CommunicationDisconnected (-3), otherwise CommunicationError (-1); both
            // are local codes below zero, never sent by the terminal.
            return new ePayDailyClosingResponse(new ePayErrorMsg(forced ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError));
        }

    }
}
