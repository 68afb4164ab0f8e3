/*
 * Models the reply to a balance modification. The outer response wraps the parsed message in
 * Details, or an error. The message class decodes the base fields, then an optional numeric result
 * exposed raw as ModifyResult and cast as ModifyResultDecoded. The overwrite and reset-card
 * messages derive from it and reuse this decoding.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePaySolnenorBalanceModifyResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePaySolnenorBalanceModifyResponseMsg Details { get; private set; }

        internal ePaySolnenorBalanceModifyResponse(IePayResponse rsp)
            : base(rsp) {
            // Details is null for any other reply type.
            if (rsp is ePaySolnenorBalanceModifyResponseMsg) Details = rsp as ePaySolnenorBalanceModifyResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePaySolnenorBalanceModifyResponse CommunicationFailure(Boolean force) {
            return new ePaySolnenorBalanceModifyResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }



    public class ePaySolnenorBalanceModifyResponseMsg : ePaySolnenorBaseResponseMsg
    {
        private const String _name = "ePayInterface";
        public int ModifyResult { get; internal set; }
        public _ModifyResult ModifyResultDecoded
        {
            get
            {
                // The cast does not validate, so a code such as 3 gives an unnamed _ModifyResult.
                return (_ModifyResult)ModifyResult;
            }
        }

        public enum _ModifyResult
        {
            Error = 0,
            OK = 1,
            Timeout = 5,
            NoIdentification = 7,
            RetryRequested = 9,
            UserCancel = 12,
        }
        public ePaySolnenorBalanceModifyResponseMsg() : base() { }

        protected override void DecodeInternal(String[] msgParts)
        {
            // The base fields are decoded before the result.
            base.DecodeInternal(msgParts);

            Int32 res;
            // A missing or non-numeric result leaves ModifyResult at 0, which decodes as Error.
            if (msgParts.Length > 2 && Int32.TryParse(msgParts[2], out res)) ModifyResult = res;
        }
    }
}
