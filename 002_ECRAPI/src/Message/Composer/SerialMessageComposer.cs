using System.Collections.Generic;

namespace ECR_API.Message.Composer
{
    /// <summary>
    /// Frames a message for the serial line: STX, the message, ETX, then the checksum of the
    /// message and ETX. The receiver answers a whole frame with ACK.
    /// </summary>
    public class SerialMessageComposer : E2PMessageComposer
    {
        internal const byte STX = 0x02;
        internal const byte ETX = 0x03;
        internal const byte ACK = 0x06;

        private readonly ChecksumCalculator checksum = new LrcChecksumCalculator();

        internal override byte[] Compose(byte[] message)
        {
            List<byte> checkedPart = new List<byte>(message);
            checkedPart.Add(ETX);

            List<byte> frame = new List<byte> { STX };
            frame.AddRange(checkedPart);
            frame.AddRange(checksum.CalculateChecksum(checkedPart.ToArray()));
            return frame.ToArray();
        }
    }
}
