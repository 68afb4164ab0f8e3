/*
 * Models the reply to a balance inquiry. The outer response wraps the parsed message in Details,
 * or an error. The message class lets the base decode the common fields, then reads an optional
 * numeric result that InquiryResultDecoded presents as _InquiryResult.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePaySolnenorBalanceInquiryResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePaySolnenorBalanceInquiryResponseMsg Details { get; private set; }

        internal ePaySolnenorBalanceInquiryResponse(IePayResponse rsp)
            : base(rsp) {
            // Details is null for any other reply type.
            if (rsp is ePaySolnenorBalanceInquiryResponseMsg) Details = rsp as ePaySolnenorBalanceInquiryResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePaySolnenorBalanceInquiryResponse CommunicationFailure(Boolean force) {
            return new ePaySolnenorBalanceInquiryResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }


    public class ePaySolnenorBalanceInquiryResponseMsg : ePaySolnenorBaseResponseMsg
    {
        private const String _name = "ePayInterface";
        public int InquiryResult { get; internal set; }
        public _InquiryResult InquiryResultDecoded
        {
            get
            {
                // The raw integer is cast without validation, so a code absent from the enum, such
                // as 2, yields an unnamed value rather than an error.
                return (_InquiryResult)InquiryResult;
            }
        }

        public enum _InquiryResult
        {
            /// <summary>
            /// The codes are not contiguous; values such as 2, 4, 6, 9 and 11 have no name.
            /// </summary>
            Error = 0,                  
            OK = 1,                     
            NotSameCard = 3,            
            Timeout = 5,
            NoIdentification = 7,       
            EmptyCard = 8,              
            CrcError = 10,              
            UserCancel = 12,            
            UnrecognizedCard = 13,      
        }

        public ePaySolnenorBalanceInquiryResponseMsg() : base() { }

        protected override void DecodeInternal(String[] msgParts)
        {
            // The base decodes first, so its fields are set even if the result field is missing.
            base.DecodeInternal(msgParts);

            Int32 res;
            // A missing or non-numeric third field leaves InquiryResult at 0, which
            // InquiryResultDecoded reports as Error.
            if (msgParts.Length > 2 && Int32.TryParse(msgParts[2], out res)) InquiryResult = res;
        }
    }
}
