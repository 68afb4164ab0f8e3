using Dratetia.ePay.Messages.Internal;
using System;
namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for checking the terminal state.
    /// </summary>
    public class ePayCheckStateResponse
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
        /// Gets whether the ePay terminal is ready to accept a new request once the command is complete (like a Screen or Daily closing).
        /// Should be not checked while executing an active command. Usually this value will be the opposite of <see cref="HasErrorOccured"/>
        /// </summary>
        public bool IsReady { get { return !HasErrorOccured && _isIdle; } }

        private bool _isIdle;

        /// <summary>
        /// A null rsp reaches the else branch and throws on GetType().
        /// </summary>
        internal ePayCheckStateResponse(IePayResponse rsp)
        {
            _isIdle = false;
            if (rsp is ePayErrorMsg)
            {
                ErrorMessage = rsp as ePayErrorMsg;
                // Response when not sending Amount always results in InvalidAmount error, see documentation for checkState
                if (ErrorMessage.Reason == ePayErrorMsg.ErrorReason.AmountInvalid)
                {
                    ErrorMessage = null;
                    _isIdle = true;
                }
            }
            else
            {
                // Any non-error reply counts as unexpected, so IsReady is true only on the
                // AmountInvalid path.
                ErrorMessage = new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.UnexpectedResponseFromePay);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }
        /// <summary>
        /// Generate a communication failure error.
        /// Util internally only.
        /// </summary>
        internal static ePayCheckStateResponse CommunicationFailure(bool force)
        {
            return new ePayCheckStateResponse(new ePayErrorMsg(force ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError));
        }
    }
}
