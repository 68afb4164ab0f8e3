/*
 * Models the reply to a card reset. It reuses the balance-modify message layout through a
 * subclass, so Details exposes the same result fields.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePaySolnenorResetCardResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        /// <summary>
        /// Typed as the base message, but assigned only when the reply is an
        /// ePaySolnenorResetCardResponseMsg; otherwise it stays null.
        /// </summary>
        public ePaySolnenorBalanceModifyResponseMsg Details { get; private set; }

        internal ePaySolnenorResetCardResponse(IePayResponse rsp)
            : base(rsp)
        {
            if (rsp is ePaySolnenorResetCardResponseMsg) Details = rsp as ePaySolnenorResetCardResponseMsg;
        }

        public override string ToString()
        {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePaySolnenorResetCardResponse CommunicationFailure(Boolean force)
        {
            return new ePaySolnenorResetCardResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }

    /// <summary>
    /// Decodes exactly like the balance-modify message; the distinct type exists for the wrapper's
    /// type check.
    /// </summary>
    public class ePaySolnenorResetCardResponseMsg : ePaySolnenorBalanceModifyResponseMsg
    {
        public ePaySolnenorResetCardResponseMsg() : base() { }

    }
}
