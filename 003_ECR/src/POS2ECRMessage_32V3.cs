/*
 * Parses a function-response frame into a one-char status code and a response text, which
 * updateTransactionParams writes into a FunctionParamV3 rather than into transaction parameters.
 * fill splits on FS, takes the identifier and code from fixed positions in piece 0, and takes the
 * text as received from piece 1. create then checks the LRC, and isFunctionMessage returns true.
 */
using System;
using System.Text;

namespace ECR
{
    //SPDH message Response from Terminal
    //STX EOT STX '3''2' ‘0''0''0''0' ’f‘02‘+n+80+a  (Display Message) FS LRC
    //Field ‘n+80+a Display Message may have zero length 

    internal class POS2ECRMessage_32V3 : POS2ECRMessageV3
    {
        public string identifier;
        public string code;
        public string displayMessage;
        private bool valid;
        private char[] receivedChars;

        public static POS2ECRMessage_32V3 create(char[] received)
        {
            POS2ECRMessage_32V3 pos2Message = new POS2ECRMessage_32V3();
            pos2Message.fill(received);
            pos2Message.receivedChars = received;
            char lrc = received[received.Length - 1];
            char[] lrcInput = new char[received.Length - 1];
            // From STX on: LRC.calculate cancels its first char, so the LRC covers the bytes after STX
            // through ETX.
            Array.Copy(received, 0, lrcInput, 0, received.Length - 1);

            char computedLrc = LRC.calculate(lrcInput);
            pos2Message.valid = computedLrc == lrc;

            return pos2Message;
        }

        private void fill(char[] received)
        {
            // Split on FS alone: piece 0 is the fixed header, and the text sits after the first
            // FS.
            char[] separators = { COMChars.FS };
            string receivedString = new String(received);
            string[] splitedMessage = receivedString.Split(separators);
            char[] cleanReceived = splitedMessage[0].ToCharArray();

            int countOfArray = 0;
            byte[] byteReceived = new byte[cleanReceived.Length];
            foreach (char charValue in cleanReceived)
            {
                try
                {
                    byteReceived[countOfArray++] = Convert.ToByte(charValue);
                }
                catch (OverflowException)
                {

                }
            }

            var content = Encoding.Convert(Encoding.GetEncoding(Configuration.posMessageEncoding), Encoding.UTF8, byteReceived);
            var newStr = Encoding.UTF8.GetString(content);

            identifier = cleanReceived[1].ToString() + cleanReceived[2].ToString();
            // The code is the single char at position 3, right after the 2-char identifier.
            code = cleanReceived[3].ToString();
            // Piece 1 runs from the first FS to the next FS or the frame end. A frame without FS
            // throws IndexOutOfRangeException.
            displayMessage = splitedMessage[1];
        }

        public override bool isValid()
        {
            return valid;
        }

        public override bool isHold()
        {
            return false;
        }

        public override bool isError()
        {
            return false;
        }

        /// <summary>
        /// Always true, so callers read this frame through the function-parameter path.
        /// </summary>
        public override bool isFunctionMessage()
        {
            return true;
        }

        /// <summary>
        /// status gets the one-char code and responseMessage the text; no other field of fp is set.
        /// </summary>
        public void updateTransactionParams(ref FunctionParamV3 fp)
        {
            fp.status = code;
            fp.responseMessage = displayMessage;
        }

        /// <summary>
        /// A char above 255 leaves a zero byte in its slot, since the index advances before
        /// Convert.ToByte throws.
        /// </summary>
        public byte[] toByteArray()
        {
            int countOfArray = 0;
            byte[] byteReceived = new byte[receivedChars.Length];
            foreach (char charValue in receivedChars)
            {
                try
                {
                    byteReceived[countOfArray++] = Convert.ToByte(charValue);
                }
                catch (OverflowException)
                {

                }
            }

            return byteReceived;
        }
    }
}
