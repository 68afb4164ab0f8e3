/*
 * Parses a cancel frame from the terminal that carries a display message and no track 2 data. It
 * is parsed like the other display frames. isValid additionally requires the header chars
 * "24000000" at positions 1 to 8 alongside a matching LRC, and isCancel returns true.
 */
using System;
using System.Text;

namespace ECR
{
    //SPDH message Response from Terminal
    //STX EOT STX '2''4' '0''0' '0''0' '0''0' ’0'+n+80+a (Display MessageNo Track2 Data )ETX LRC
    internal class POS2ECRMessage_24V3 : POS2ECRMessageV3
    {
        public string identifier;
        public string displayMessage;
        private bool valid;
        private char[] receivedChars;

        public static POS2ECRMessage_24V3 create(char[] received)
        {
            POS2ECRMessage_24V3 pos2Message = new POS2ECRMessage_24V3();
            // fill works only on its argument, so receivedChars can be set afterwards.
            pos2Message.fill(received);
            pos2Message.receivedChars = received;
            char lrc = received[received.Length - 1];
            char[] lrcInput = new char[received.Length - 1];
            // From STX on: LRC.calculate cancels its first char, so the LRC covers the bytes after STX
            // through ETX.
            Array.Copy(received, 0, lrcInput, 0, received.Length - 1);

            char computedLrc = LRC.calculate(lrcInput);
            pos2Message.valid = lrc == computedLrc;

            return pos2Message;
        }

        private void fill(char[] received)
        {
            int countOfArray = 0;
            byte[] byteReceived = new byte[received.Length];
            foreach (char charValue in received)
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

            identifier = received[1].ToString() + received[2].ToString();
            // Position 0 is skipped: the identifier is raw chars 1 and 2, "24" for any frame
            // isValid accepts. The text spans index 9 to two chars before the end, as in the other
            // display frames.
            displayMessage = newStr.Substring(9, received.Length - 11);
        }

        /// <summary>
        /// Checks the LRC result first, then chars 1 to 8 against "24000000", returning false at
        /// the first mismatch. fill has already thrown for any frame under 11 chars, so these
        /// indexes exist here.
        /// </summary>
        public override bool isValid()
        {
            if (!valid)
                return false;

            if (receivedChars[1] != '2')
                return false;

            if (receivedChars[2] != '4')
                return false;

            if (receivedChars[3] != '0')
                return false;

            if (receivedChars[4] != '0')
                return false;

            if (receivedChars[5] != '0')
                return false;

            if (receivedChars[6] != '0')
                return false;

            if (receivedChars[7] != '0')
                return false;

            if (receivedChars[8] != '0')
                return false;

            return true;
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
        /// Always true, so callers treat this frame as a cancellation.
        /// </summary>
        public override bool isCancel()
        {
            return true;
        }

        /// <summary>
        /// Copies only the display text onto the parameters.
        /// </summary>
        public void updateTransactionParams(ref TransParamsV3 tp)
        {
            tp.displayMessage = displayMessage;
        }

        /// <summary>
        /// A char above 255 leaves a zero byte in its slot, because the index has advanced before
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
