/*
 * Models the reply to a card overwrite. It reuses the balance-modify message layout through a
 * subclass, so Details exposes ModifyResult and ModifyResultDecoded.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePaySolnenorOverwriteResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        /// <summary>
        /// Typed as the base message, but only an ePaySolnenorOverwriteResponseMsg is stored here;
        /// anything else leaves it null.
        /// </summary>
        public ePaySolnenorBalanceModifyResponseMsg Details { get; private set; }

        internal ePaySolnenorOverwriteResponse(IePayResponse rsp)
            : base(rsp)
        {
            if (rsp is ePaySolnenorOverwriteResponseMsg) Details = rsp as ePaySolnenorOverwriteResponseMsg;
        }

        public override string ToString()
        {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePaySolnenorOverwriteResponse CommunicationFailure(Boolean force)
        {
            return new ePaySolnenorOverwriteResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    /// <summary>
    /// Adds no fields or decoding; the separate type only lets the wrapper's type check tell
    /// overwrite replies apart.
    /// </summary>
    public class ePaySolnenorOverwriteResponseMsg : ePaySolnenorBalanceModifyResponseMsg
    {
        public ePaySolnenorOverwriteResponseMsg() : base() { }

    }
}
