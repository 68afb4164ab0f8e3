/*
 * Reply the deserializer builds for a checksum record. ChecksumStatus comes from the status
 * character, and the two rotation counts are filled only when the scale requests a checksum. Each
 * count is parsed from one hex digit, so it is 0–15.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ChecksumResponse : Response
    {
        private ChecksumResponseStatusType checksumStatus;
        private byte leftRotation;
        private byte rightRotation;

        public ChecksumResponseStatusType ChecksumStatus
        {
            get { return checksumStatus; }
            set { checksumStatus = value; }
        }

        public byte LeftRotation
        {
            get { return leftRotation; }
            set { leftRotation = value; }
        }

        public byte RightRotation
        {
            get { return rightRotation; }
            set { rightRotation = value; }
        }

        public override string ToString()
        {
            // Rotations are printed only for a checksum request, since only that status fills
            // them; the 0x0 prefix pads a single hex digit, so 10 prints as 0x0A.
            if (checksumStatus == ChecksumResponseStatusType.ChecksumRequested)
            {
                return string.Format("ChecksumResponse [ChecksumStatus = {0}, LeftRotation = 0x0{1:X}, RightRotation = 0x0{2:X}]",
                    checksumStatus, leftRotation, rightRotation);
            }

            return string.Format("ChecksumResponse [ChecksumStatus = {0}]", checksumStatus);
        }
    }
}
