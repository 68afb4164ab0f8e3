/*
 * Models the terminal's reply to a state query. The outer response carries the parsed
 * ePayCheckTerminalStateMsg in StateDetails, or an error from the base, and ToString picks the
 * available one. The message class reads a terminal id and a numeric state from the split fields.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayCheckTerminalStateResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayCheckTerminalStateMsg StateDetails { get; private set; }

        internal ePayCheckTerminalStateResponse(IePayResponse rsp)
            : base(rsp) {
            // Stays null when the reply is of any other type, for example the error built by
            // CommunicationFailure.
            if (rsp is ePayCheckTerminalStateMsg) StateDetails = rsp as ePayCheckTerminalStateMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : StateDetails.ToString();
        }


        internal static ePayCheckTerminalStateResponse CommunicationFailure(Boolean force) {
            // force selects Comm_BeingClosed; otherwise Error_Connection is used.
            return new ePayCheckTerminalStateResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    public sealed class ePayCheckTerminalStateMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";

        public String TerminalId { get; internal set; }
        public _State State { get; internal set; }

        public enum _State
        {
            Idle = 1
        }

        public ePayCheckTerminalStateMsg() : base(true, false) { }

        /// <summary>
        /// Needs at least three parts. The state number is cast without a range check, so a value
        /// such as 4 gives an unnamed _State.
        /// </summary>
        protected override void DecodeInternal(String[] msgParts) {
            TerminalId = msgParts[1];
            State = (_State)Int32.Parse(msgParts[2]);
        }
    }
}
