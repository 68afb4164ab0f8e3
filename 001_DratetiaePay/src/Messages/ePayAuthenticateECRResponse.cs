/*
 * Models the terminal's reply to an ECR authentication request. The outer response holds either
 * the parsed ePayAuthenticateECRResponseMsg in Details or an error from the base class, and
 * ToString chooses between them. The message class reads the terminal id, a result code and an
 * authentication token from the split fields. CommunicationFailure builds an error-only response
 * when the connection fails.
 */
using System;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayAuthenticateECRResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayAuthenticateECRResponseMsg Details { get; private set; }

        internal ePayAuthenticateECRResponse(IePayResponse rsp)
            : base(rsp) {
                // For any other response type, such as the ePayErrorMsg built by
                // CommunicationFailure, Details stays null.
                if (rsp is ePayAuthenticateECRResponseMsg) Details = rsp as ePayAuthenticateECRResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        /// <summary>
        /// When force is true the code is Comm_BeingClosed; otherwise it is Error_Connection.
        /// </summary>
        internal static ePayAuthenticateECRResponse CommunicationFailure(Boolean force) {
            return new ePayAuthenticateECRResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed : 
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    public sealed class ePayAuthenticateECRResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";

        public String TerminalId { get; internal set; }
        public String TerminalAuthToken { get; internal set; }
        public _Result Result { get; internal set; }

        public enum _Result
        {
            Authenticated = 1
        }

        public ePayAuthenticateECRResponseMsg() : base(true, false) { }

        /// <summary>
        /// Fields are read from index 1 onward, so at least four parts are needed or indexing
        /// throws. Int32.Parse throws on non-numeric text, and any number, not only 1, is cast to
        /// _Result without a check.
        /// </summary>
        protected override void DecodeInternal(String[] msgParts) {
            TerminalId = msgParts[1];
            Result = (_Result)Int32.Parse(msgParts[2]);
            TerminalAuthToken = msgParts[3];
        }
    }
}
