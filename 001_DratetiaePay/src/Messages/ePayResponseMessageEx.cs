/*
 * Wraps a decoded terminal reply in a result object that callers test through HasErrorOccured. An
 * error reply becomes ErrorMessage, and a reply of the expected type fills the result. Any other
 * type becomes a synthetic error with code -2 and a logged warning. The confirm and reject
 * wrappers also offer CommunicationFailure, which builds an error result with code -3 when force
 * is set and -1 otherwise.
 */
using System;

namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// HasErrorOccured is derived from ErrorMessage, so setting ErrorMessage after the base
    /// constructor, as the transaction wrapper does, also changes it.
    /// </summary>
    public class ePayResponseBaseEx
    {
        public bool HasErrorOccured
        {
            get
            {
                return ErrorMessage != null;
            }
        }

        public ePayErrorMsg ErrorMessage { get; internal set; }

        public IePayResponse ActualResponse { get; internal set; }

        public ePayResponseBaseEx(IePayResponse rsp)
        {
            ActualResponse = rsp;
            if (rsp is ePayErrorMsg)
                ErrorMessage = rsp as ePayErrorMsg;
        }
    }

    public sealed class ePayTransactionResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePayTrRsp TransactionDetails { get; private set; }

        /// <summary>
        /// A null rsp is accepted here and leaves both TransactionDetails and ErrorMessage unset.
        /// </summary>
        public ePayTransactionResponse(IePayResponse rsp)
            : base(rsp)
        {
            // A reply that is neither an error nor a transaction reply becomes a synthetic error
            // with code -2, as in the confirm and reject wrappers.
            if (rsp is ePayTrRsp)
                TransactionDetails = rsp as ePayTrRsp;
            else if (rsp != null && !HasErrorOccured)
            {
                ErrorMessage = new ePayErrorMsg(-2, null);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// The error text takes precedence; the transaction details are used only when no error was
        /// recorded.
        /// </summary>
        public override string ToString()
        {
            if (HasErrorOccured)
                return ErrorMessage.ToString();
            else
                return TransactionDetails.ToString();
        }
    }

    public sealed class ePayTransactionConfirmResponse
    {
        private const string _name = "ePayInterface";

        public bool WasConfirmed { get; private set; }

        public bool HasErrorOccured
        {
            get
            {
                return ErrorMessage != null;
            }
        }

        public ePayErrorMsg ErrorMessage { get; private set; }

        public IePayResponse ActualResponse { get; private set; }

        /// <summary>
        /// A null reply throws ArgumentNullException. WasConfirmed stays false for error and
        /// unknown replies, so callers must check HasErrorOccured before relying on it.
        /// </summary>
        public ePayTransactionConfirmResponse(IePayResponse rsp)
        {
            if (rsp == null)
                throw new ArgumentNullException("rsp");

            ActualResponse = rsp;

            if (rsp is ePayErrorMsg)
                ErrorMessage = rsp as ePayErrorMsg;
            else if (rsp is ePayTrConfirmRsp)
            {
                var confirmRsp = rsp as ePayTrConfirmRsp;
                WasConfirmed = confirmRsp.Confirmed;
            }
            else
            {
                ErrorMessage = new ePayErrorMsg(-2, null);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// The synthetic error goes through the normal constructor, so ActualResponse and
        /// ErrorMessage both hold the same new message.
        /// </summary>
        internal static ePayTransactionConfirmResponse CommunicationFailure(bool force)
        {
            return new ePayTransactionConfirmResponse(new ePayErrorMsg(force ? -3 : -1, null));
        }
    }

    public sealed class ePayTransactionRejectResponse
    {
        private const string _name = "ePayInterface";

        public bool WasRejected { get; private set; }

        public bool HasErrorOccured
        {
            get
            {
                return ErrorMessage != null;
            }
        }

        public ePayErrorMsg ErrorMessage { get; private set; }

        public IePayResponse ActualResponse { get; private set; }

        /// <summary>
        /// The reject reply is read through the same ePayTrConfirmRsp type as the confirm reply,
        /// and WasRejected takes that reply's Confirmed flag.
        /// </summary>
        public ePayTransactionRejectResponse(IePayResponse rsp)
        {
            if (rsp == null)
                throw new ArgumentNullException("rsp");

            ActualResponse = rsp;

            if (rsp is ePayErrorMsg)
                ErrorMessage = rsp as ePayErrorMsg;
            else if (rsp is ePayTrConfirmRsp)
            {
                var confirmRsp = rsp as ePayTrConfirmRsp;
                WasRejected = confirmRsp.Confirmed;
            }
            else
            {
                ErrorMessage = new ePayErrorMsg(-2, null);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// force selects -3 instead of -1. Nothing is sent, and the result only reports the failure
        /// through ErrorMessage.
        /// </summary>
        internal static ePayTransactionRejectResponse CommunicationFailure(bool force)
        {
            return new ePayTransactionRejectResponse(new ePayErrorMsg(force ? -3 : -1, null));
        }
    }
}
