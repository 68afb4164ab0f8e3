/*
 * Decodes a PIN pad status message into a terminal id, a numeric status code and optional text,
 * with Status giving the code as a PinPadStatus enum. ToString includes the text only when it is
 * non-empty.
 */
namespace Dratetia.ePay.Messages.Async
{
    public class ePayPinPadStatusMsg : ePayAsyncMsgBase
    {
        public enum PinPadStatus
        {
            EnterPin = 2,
            DigitPressed = 3,
            CommandCancelPressed = 4,
            CommandOkPressed = 6,
            CommandCorrectPressed = 7
        }

        public string TerminalId { get; private set; }
        public PinPadStatus Status
        {
            get { return (PinPadStatus)Code; }
        }
        public int Code { get; private set; }
        public string Message { get; private set; }

        public ePayPinPadStatusMsg()
        {            
        }

        /// <summary>
        /// Fields 1 to 3 must all be present; a missing field or a non-numeric code makes decoding
        /// throw.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
            Code = int.Parse(msgParts[2]);
            Message = msgParts[3];
        }

        public override string ToString()
        {
            if(string.IsNullOrEmpty(Message))
                return string.Format("Pinpad status is {0} ({1}).", Status, Code);

            return string.Format("Pinpad status is {0} ({1}) and message '{2}'.", Status, Code, Message);
        }
    }
}
