/*
 * Base type for V3 messages received from the POS. Its static create factory reads the
 * two-character message identifier, drops a leading ACK, and hands the frame to the matching
 * subclass's create. Every virtual predicate here returns false, so each subclass overrides only
 * the states it represents.
 */
using System;

namespace ECR
{
    class POS2ECRMessageV3
    {
        /// <summary>
        /// Returns null for an identifier with no case here, so callers must check the result.
        /// Example: [ACK, STX, '2', '6', ...] gives identifier "26", the copy from index 1 yields
        /// [STX, '2', '6', ...], and POS2ECRMessage_26V3.create receives that frame. The ACK path
        /// reads index 3, so such a frame needs at least four characters.
        /// </summary>
        public static POS2ECRMessageV3 create(char[] received)
        {
            string identifier = "";

            //A leading ACK is dropped before the message is parsed
            if (received[0] == COMChars.ACK && received.Length > 1)
            {
                identifier = received[2].ToString() + received[3].ToString();
                char[] withoutAck = new char[received.Length - 1];
                System.Array.Copy(received, 1, withoutAck, 0, received.Length - 1);
                received = withoutAck;
            }
            else
            {
                identifier = received[1].ToString() + received[2].ToString();
            }

            if ("10".Equals(identifier))
                return POS2ECRMessage_10V3.create(received);
            else if ("20".Equals(identifier))
                return POS2ECRMessage_20V3.create(received);
            else if ("22".Equals(identifier))
                return POS2ECRMessage_22V3.create(received);
            else if ("24".Equals(identifier))
                return POS2ECRMessage_24V3.create(received);
            else if ("25".Equals(identifier))
                return POS2ECRMessage_25V3.create(received);
            else if ("26".Equals(identifier))
                return POS2ECRMessage_26V3.create(received);
            else if ("27".Equals(identifier))
                return POS2ECRMessage_27V3.create(received);
            else if ("32".Equals(identifier))
                return POS2ECRMessage_32V3.create(received);
            else
                return null;
        }

        public virtual bool isValid()
        {
            return false;
        }

        public virtual bool isHold()
        {
            return false;
        }

        public virtual bool isError()
        {
            return false;
        }

        public virtual bool isHoldWithCode()
        {
            return false;
        }

        public virtual bool isErrorWithCode()
        {
            return false;
        }

        public virtual bool isCancel()
        {
            return false;
        }

        public virtual bool isAs24()
        {
            return false;
        }

        public virtual bool isFunctionMessage()
        {
            return false;
        }
    }
}
