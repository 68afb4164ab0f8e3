/*
 * Models the terminal's device information reply. ePayGetDeviceInfoRsp wraps either the parsed
 * ePayGetDeviceInfoRspMsg in Details or an error from the base, and ToString shows whichever
 * applies. The message class reads serial number, model name, two version strings and
 * configuration names from five consecutive fields and formats them on several lines. Unlike the
 * sibling wrappers, this constructor is public.
 */
using System;


namespace Dratetia.ePay.Messages {
    public class ePayGetDeviceInfoRsp : ePayResponseBaseEx {

        private const String _name = "ePayInterface";

        /// <summary>
        /// Message details. could be ePayGetDeviceInfoRspMsg
        /// </summary>
        public ePayGetDeviceInfoRspMsg Details { get; private set; }

        public ePayGetDeviceInfoRsp(IePayResponse rsp) : base(rsp) {

            // When rsp is of another type, such as an error message, Details stays null.
            if (rsp is ePayGetDeviceInfoRspMsg) Details = rsp as ePayGetDeviceInfoRspMsg;
        }

        public override string ToString() {
            return HasErrorOccured ? ErrorMessage.ToString() : Details.ToString();
        }


        /// <summary>
        /// Builds an error-only wrapper: Comm_BeingClosed when force is true, otherwise
        /// Error_Connection.
        /// </summary>
        internal static ePayGetDeviceInfoRsp CommunicationFailure(Boolean force) {
            return new ePayGetDeviceInfoRsp(new ePayErrorMsg(force ? ePayErrorMsg.ePayResultCode.Comm_BeingClosed :
                                                                ePayErrorMsg.ePayResultCode.Error_Connection, null));
        }

    }



    /// <summary>
    /// ePayGetDeviceInfo response message
    /// </summary>
    public sealed class ePayGetDeviceInfoRspMsg : ePayResponseBase {

        private const String _name = "ePayInterface";


        public String DeviceSerialNumber { get; internal set; }

        public String TerminalModelName { get; internal set; }

        public String ePayProcessorVersion { get; internal set; }

        public String ePayEmbeddedVersion { get; internal set; }


        public String TerminalConfigNames { get; internal set; }


        public ePayGetDeviceInfoRspMsg() : base(true, false) { }


        /// <summary>
        /// Reads indexes 1 through 5 in order, so a reply with fewer than six parts throws
        /// IndexOutOfRangeException. Index 0 is not read here.
        /// </summary>
        protected override void DecodeInternal(String[] msgParts) {
            DeviceSerialNumber = msgParts[1];

            TerminalModelName = msgParts[2];

            ePayProcessorVersion = msgParts[3];

            ePayEmbeddedVersion = msgParts[4];

            TerminalConfigNames = msgParts[5];
        }

        public override string ToString() {
            // Puts each field after the first on its own line, indented with spaces; null fields
            // show as empty text after the label.
            return
                "DeviceSerialNumber: " +DeviceSerialNumber +
                "\n                TerminalModelName: " + TerminalModelName +
                "\n                ePayProcessorVersion: " + ePayProcessorVersion +
                "\n                ePayEmbeddedVersion: " + ePayEmbeddedVersion +
                "\n                TerminalConfigNames: " + TerminalConfigNames;
        }


    }
}
