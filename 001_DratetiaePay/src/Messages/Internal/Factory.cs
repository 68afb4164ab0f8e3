/*
 * Turns a raw terminal message into a typed response object chosen by its first three characters.
 * A static table maps each known three-character code to a response class, and several codes share
 * one class. Unknown codes fall back to ePayGenericResponse. Decode checks the input length,
 * creates the chosen class through its parameterless constructor and lets that object parse the
 * full message.
 */
using System;
using System.Collections.Generic;
using Dratetia.ePay.Messages.Async;

namespace Dratetia.ePay.Messages.Internal
{
    internal class Factory
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Keys are compared
        /// ordinally, so the match is exact and case-sensitive.
        /// </summary>
        static Dictionary<string, Type> _allTypes;

        static Factory()
        {
            _allTypes = new Dictionary<string, Type>();
            _allTypes.Add("001", typeof(ePayInfoMsg));
            _allTypes.Add("002", typeof(ePayErrorMsg));
            _allTypes.Add("003", typeof(ePayGetDeviceInfoRspMsg));
            _allTypes.Add("010", typeof(ePayTrRsp));
            _allTypes.Add("030", typeof(ePayTrConfirmRsp));
            _allTypes.Add("040", typeof(ePayCheckTerminalStateMsg));
            _allTypes.Add("041", typeof(ePayAuthenticateECRResponseMsg));
            // 045 and 046 both decode as ePayPrintResponseMsg, just as 090 to 093 all decode as
            // ePayFrmRsp.
            _allTypes.Add("045", typeof(ePayPrintResponseMsg));
            _allTypes.Add("046", typeof(ePayPrintResponseMsg));
            _allTypes.Add("047", typeof(ePayGetTransactionDetailsResponseMsg));
            _allTypes.Add("048", typeof(ePayDirectPaymentInquiryResponseMsg));
            _allTypes.Add("051", typeof(ePayDailyClosingRsp));
            _allTypes.Add("060", typeof (ePayCRStateRsp));
            _allTypes.Add("062", typeof(ePayCardReaderStatusMsg));
            _allTypes.Add("065", typeof(ePayPinPadStatusMsg));
            _allTypes.Add("070", typeof(ePayConfirmAmountReq));
            _allTypes.Add("090", typeof (ePayFrmRsp));
            _allTypes.Add("091", typeof (ePayFrmRsp));
            _allTypes.Add("092", typeof (ePayFrmRsp));
            _allTypes.Add("093", typeof (ePayFrmRsp));
            _allTypes.Add("102", typeof(ePaySolnenorBalanceInquiryResponseMsg));
            _allTypes.Add("103", typeof(ePaySolnenorBalanceModifyResponseMsg));
            _allTypes.Add("104", typeof(ePaySolnenorResetCardResponseMsg));
            _allTypes.Add("105", typeof(ePayReadLoyaltyCardResponseMsg));
            _allTypes.Add("106", typeof(ePaySolnenorOverwriteResponseMsg));
        }

        public static IePayResponse Decode(string msg)
        {
            // Null and empty input both raise ArgumentNullException.
            if (String.IsNullOrEmpty(msg)) throw new ArgumentNullException("msg");
            // At least three characters are required, because the id is taken from the first
            // three.
            if (msg.Length < 3) throw new ArgumentException("ePay message should be at least 3 characters long.", "msg");

            // For input starting '062' the id is '062', which selects ePayCardReaderStatusMsg.
            var msgId = msg.Substring(0, 3);
            Type type;
            if (!_allTypes.TryGetValue(msgId, out type))
            {
                type = typeof(ePayGenericResponse);
            }

            // Activator.CreateInstance needs a public parameterless constructor on every mapped
            // type, and the cast requires each type to implement IePayResponse.
            var response = (IePayResponse) Activator.CreateInstance(type);
            // The whole string, including the three-character id, is handed to the response's own
            // Decode.
            response.Decode(msg);
            return response;
        }
    }
}
