/*
 * Parses a frame whose display text carries version information, plus two extra FS-separated
 * fields. fill splits on FS, decodes only the first piece from the configured POS encoding, and
 * takes the text after its 9 header chars. Pieces 1 and 2 become track2data and bfoc. create
 * checks the LRC over the whole raw frame, and of the flags only isAs24 is true.
 */
using System;
using System.Text;

namespace ECR
{
    //SPDH message Response from Terminal
    //The display string carries the firmware version information

    internal class POS2ECRMessage_27V3 : POS2ECRMessageV3
    {
        public string identifier;
        public string displayMessage;
        public string track2data;
        public string bfoc;

        private bool valid;
        private char[] receivedChars;

        public static POS2ECRMessage_27V3 create(char[] received)
        {
            POS2ECRMessage_27V3 pos2Message = new POS2ECRMessage_27V3();
            pos2Message.fill(received);
            pos2Message.receivedChars = received;
            char lrc = received[received.Length - 1];
            char[] lrcInput = new char[received.Length - 1];
            // From STX on: LRC.calculate cancels its first char, so the LRC covers the bytes after STX
            // through ETX.
            Array.Copy(received, 0, lrcInput, 0, received.Length - 1);

            char computedLrc = LRC.calculate(lrcInput);
            pos2Message.valid = (lrc == computedLrc);

            return pos2Message;
        }

        private void fill(char[] received)
        {
            // Only FS separates here: piece 0 is the header plus the display text, and everything
            // after the first FS feeds the extra fields.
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

            // Only piece 0 goes through the encoding conversion; track2data and bfoc stay as
            // received.
            var content = Encoding.Convert(Encoding.GetEncoding(Configuration.posMessageEncoding), Encoding.UTF8, byteReceived);
            var newStr = Encoding.UTF8.GetString(content);

            identifier = cleanReceived[1].ToString() + cleanReceived[2].ToString();
            // The text runs to the end of piece 0 with no trailing chars dropped, because FS ends
            // it. Piece 0 under 9 chars throws.
            displayMessage = newStr.Substring(9, newStr.Length - 9);
            // Pieces 1 and 2 are indexed directly, so a frame with fewer than two FS throws
            // IndexOutOfRangeException. bfoc runs to the next FS or the frame end, so without a
            // third FS the trailing LRC char stays inside it.
            track2data = splitedMessage[1];
            bfoc = splitedMessage[2];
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
            return false;
        }

        /// <summary>
        /// Only this flag is true, so callers route the frame by isAs24 rather than by hold or
        /// error.
        /// </summary>
        public override bool isAs24()
        {
            return true;
        }

        /// <summary>
        /// Copies only the version text onto the parameters.
        /// </summary>
        public void updateTransactionParams(ref TransParamsV3 tp)
        {
            tp.displayMessage = displayMessage;
        }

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
