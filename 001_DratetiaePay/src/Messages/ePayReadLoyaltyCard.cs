/*
 * Models the reply to a loyalty card read. The outer response wraps the parsed message in Details,
 * or an error. The message class lets its ePaySolnenorBaseResponseMsg base decode the shared
 * fields first, then takes the card data from an optional third field.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayReadLoyaltyCardResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayReadLoyaltyCardResponseMsg Details { get; private set; }

        internal ePayReadLoyaltyCardResponse(IePayResponse rsp)
            : base(rsp) {
            // Details stays null for any other reply type.
            if (rsp is ePayReadLoyaltyCardResponseMsg) Details = rsp as ePayReadLoyaltyCardResponseMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        internal static ePayReadLoyaltyCardResponse CommunicationFailure(Boolean force) {
            return new ePayReadLoyaltyCardResponse(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }
    }


    public class ePayReadLoyaltyCardResponseMsg : ePaySolnenorBaseResponseMsg
    {
        private const String _name = "ePayInterface";
        public string CardData { get; internal set; }

        public ePayReadLoyaltyCardResponseMsg() : base() { }

        protected override void DecodeInternal(String[] msgParts)
        {
            // The base fields are decoded before CardData is read.
            base.DecodeInternal(msgParts);
            // With two or fewer parts, CardData stays null instead of the call throwing.
            if (msgParts.Length > 2)
                CardData = msgParts[2];
        }
    }
}
