/*
 * Parses a POS message with identifier 26 and reports it as an error carrying a code, so
 * isErrorWithCode is its only true predicate. create runs fill to split the frame on FS into a
 * display text and a code, and it keeps the raw frame for toByteArray. The message is marked valid
 * when its final character equals the LRC computed over everything before it.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace ECR
{
    class POS2ECRMessage_26V3 : POS2ECRMessageV3
    {
        public String identifier;
        public String displayMessage;
        public String code;

        private bool valid;

        private char[] receivedChars;

        public static POS2ECRMessage_26V3 create(char[] received)
        {
            POS2ECRMessage_26V3 message = new POS2ECRMessage_26V3();
            // fill runs before the checksum test, so a frame with no FS separator throws here
            // whatever its LRC.
            message.fill(received);
            message.receivedChars = received;
            char received_LRC = received[received.Length - 1];

            char[] withoutLrc = new char[received.Length - 1];

            // From STX on: LRC.calculate cancels its first char, so the LRC covers the bytes after STX
            // through ETX.
            System.Array.Copy(received, 0, withoutLrc, 0, received.Length - 1);

            char calculated_LRC = LRC.calculate(withoutLrc);
            
            message.valid = (received_LRC == calculated_LRC);
            return message;
        }

        private void fill(char[] received)
        {
            char[] separator = { COMChars.FS };
            string strData = new string(received);
            String[] tokens = strData.Split(separator);

            char[] charData = tokens[0].ToCharArray();
            int i = 0;
            Byte[] byteArray = new Byte[charData.Length];

            // Each char becomes one byte. A char above 255 throws OverflowException, which is
            // caught after i has already advanced, so that byte stays 0.
            foreach (char ch in charData)
            {
                try
                {
                    byteArray[i++] = Convert.ToByte(ch);
                }
                catch (OverflowException)
                {
                }
            }
            // Recodes the first token from the encoding named by Configuration.posMessageEncoding
            // into UTF-8 so it can be decoded as text; that name must be one Encoding.GetEncoding
            // accepts.
            Byte[] bytesToTransform = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding(Configuration.posMessageEncoding), System.Text.Encoding.UTF8, byteArray);
            string text = System.Text.Encoding.UTF8.GetString(bytesToTransform);

            //data[9] contain message that should be displayed - from 9th element to the end of String
            identifier = charData[1].ToString() + charData[2].ToString();
            // Skips the first nine characters of the decoded first token; a token shorter than
            // nine characters throws ArgumentOutOfRangeException.
            displayMessage = text.Substring(9, text.Length - 9);
            int etxIndex = tokens[1].IndexOf('\u0003');
            // Example: a second token of "54", ETX, LRC yields code "54"; without an ETX the whole
            // token is kept.
            code = etxIndex >= 0 ? tokens[1].Substring(0, etxIndex) : tokens[1];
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

        public override bool isHoldWithCode()
        {
            return false;
        }

        public override bool isErrorWithCode()
        {
            return true;
        }

        public void updateTransactionParams(ref TransParamsV3 tp)
        {
            tp.displayMessage = displayMessage;
        }

        /// <summary>
        /// Rebuilds the frame as received, with STX, ETX and LRC included, at one byte per char;
        /// any char above 255 is left as 0.
        /// </summary>
        public byte[] toByteArray()
        {
            char[] buffIn = receivedChars;
            //Convert char array to byte array
            int i = 0;
            byte[] byteArray = new byte[buffIn.Length];

            foreach (char ch in buffIn)
            {
                try
                {
                    byteArray[i++] = Convert.ToByte(ch);
                }
                catch (OverflowException)
                {
                }
            }
            return byteArray;
        }

    }
}
