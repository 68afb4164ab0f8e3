/*
 * Models the terminal's reply to a print request. The outer response wraps the parsed
 * ePayPrintResponseMsg in Details, or an error, and ToString shows the one present. The message
 * class reads a terminal id and a numeric result from the split fields.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayPrintResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayPrintResponseMsg Details { get; private set; }

        internal ePayPrintResponse(IePayResponse rsp)
            : base(rsp) {
            // Details stays null for any other reply type, such as the error from
            // CommunicationFailure.
            if (rsp is ePayPrintResponseMsg) Details = rsp as ePayPrintResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePayPrintResponse CommunicationFailure(Boolean force) {
            return new ePayPrintResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    public sealed class ePayPrintResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";

        public String TerminalId { get; internal set; }
        public _Result Result { get; internal set; }

        public enum _Result
        {
            Success = 1
        }

        public ePayPrintResponseMsg() : base(true, false) { }

        /// <summary>
        /// At least three parts are required. Int32.Parse throws on non-numeric text, and any
        /// number is cast to _Result even though only 1 is named.
        /// </summary>
        protected override void DecodeInternal(String[] msgParts) {
            TerminalId = msgParts[1];
            Result = (_Result)Int32.Parse(msgParts[2]);
        }
    }
}
