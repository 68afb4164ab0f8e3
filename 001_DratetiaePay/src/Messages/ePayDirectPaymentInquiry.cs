/*
 * Models the reply to a direct payment inquiry. The outer response wraps the parsed message in
 * Details, or an error. The message class takes a terminal id and a base64 field, decodes it to
 * UTF-8 text, and hands that text to Factory.Decode to obtain a nested ePayTrRsp.
 */
using System;
using System.Text;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayDirectPaymentInquiryResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayDirectPaymentInquiryResponseMsg Details { get; private set; }

        internal ePayDirectPaymentInquiryResponse(IePayResponse rsp)
            : base(rsp) {
            // Details is null for any other reply type.
            if (rsp is ePayDirectPaymentInquiryResponseMsg) Details = rsp as ePayDirectPaymentInquiryResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePayDirectPaymentInquiryResponse CommunicationFailure(Boolean force) {
            return new ePayDirectPaymentInquiryResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    public sealed class ePayDirectPaymentInquiryResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";

        public String TerminalId { get; internal set; }
        public String TransactionDetail_B64 { get; internal set; }
        public String TransactionDetail_Raw { get; internal set; }

        public ePayTrRsp TransactionDetails { get; internal set; }
        
        public ePayDirectPaymentInquiryResponseMsg() : base(true, false) { }

        /// <summary>
        /// Index 1 holds the terminal id and index 2 the base64 payload; fewer than three parts
        /// throws.
        /// </summary>
        protected override void DecodeInternal(String[] msgParts) {
            TerminalId = msgParts[1];
            TransactionDetail_B64 = msgParts[2];
            // With an empty payload, TransactionDetail_Raw and TransactionDetails both stay null.
            if (!String.IsNullOrEmpty(TransactionDetail_B64)) {
                // Convert.FromBase64String throws FormatException if the field is not valid
                // base64.
                TransactionDetail_Raw = Encoding.UTF8.GetString(Convert.FromBase64String(TransactionDetail_B64));

                // The cast throws InvalidCastException if the decoded text yields a message of
                // another type.
                TransactionDetails = (ePayTrRsp)Factory.Decode(TransactionDetail_Raw);
            }
        }
    }
}
