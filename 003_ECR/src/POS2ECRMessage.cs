/*
 * Chooses a message object from the two characters that follow the first character of a received
 * frame. Unknown codes give null, and the base class reports not valid, not held and not an error.
 */
using System;

namespace ECR
{
    class POS2ECRMessage
    {
        public static POS2ECRMessage create(char[] received)
        {
            // Index 0 is skipped; a frame shorter than three characters throws.
            string id = "" + received[1] + received[2];
            if ("10".Equals(id))
                return POS2ECRMessage_10.create(received);
            else if ("20".Equals(id))
                return POS2ECRMessage_20.create(received);
            else if ("22".Equals(id))
                return POS2ECRMessage_22.create(received);
            else return null;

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

    }
}
