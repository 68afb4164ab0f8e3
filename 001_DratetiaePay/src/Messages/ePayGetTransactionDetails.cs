/*
 * Models the reply to a transaction details query. The outer response wraps the parsed message in
 * Details, or an error. The message class reads a terminal id and a base64 payload that is decoded
 * to UTF-8 and passed to Factory.Decode as an ePayTrRsp, then reads an optional numeric confirm
 * state.
 */
using System;
using System.Text;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayGetTransactionDetailsResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayGetTransactionDetailsResponseMsg Details { get; private set; }

        internal ePayGetTransactionDetailsResponse(IePayResponse rsp)
            : base(rsp) {
            // Details is null for any other reply type.
            if (rsp is ePayGetTransactionDetailsResponseMsg) Details = rsp as ePayGetTransactionDetailsResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePayGetTransactionDetailsResponse CommunicationFailure(Boolean force) {
            return new ePayGetTransactionDetailsResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    public sealed class ePayGetTransactionDetailsResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";

        public String TerminalId { get; internal set; }
        public String TransactionDetail_B64 { get; internal set; }
        public String TransactionDetail_Raw { get; internal set; }

        public ePayTrRsp TransactionDetails { get; internal set; }

        public TransactionConfirmState ConfirmState { get; internal set; }

        public ePayGetTransactionDetailsResponseMsg() : base(true, false) { }

        /// <summary>
        /// At least three parts are needed; index 3 is optional.
        /// </summary>
        protected override void DecodeInternal(String[] msgParts) {
            TerminalId = msgParts[1];
            TransactionDetail_B64 = msgParts[2];
            if (!String.IsNullOrEmpty(TransactionDetail_B64)) {
                // Throws FormatException for invalid base64; an empty payload leaves this and
                // TransactionDetails null.
                TransactionDetail_Raw = Encoding.UTF8.GetString(Convert.FromBase64String(TransactionDetail_B64));

                // Throws InvalidCastException if Factory.Decode yields a type other than
                // ePayTrRsp.
                TransactionDetails = (ePayTrRsp)Factory.Decode(TransactionDetail_Raw);
            }

            // Unknown is the fallback whenever the fourth field is absent or unreadable.
            ConfirmState = TransactionConfirmState.Unknown;
            // A three-field reply keeps ConfirmState at Unknown.
            if (msgParts.Length > 3) {
                int state;
                // Non-numeric text keeps Unknown. Any integer is cast without a range check, so
                // "2" becomes (TransactionConfirmState)2 whether or not that value is named.
                if (Int32.TryParse(msgParts[3], out state)) ConfirmState = (TransactionConfirmState)state;
            }
        }
    }
}
