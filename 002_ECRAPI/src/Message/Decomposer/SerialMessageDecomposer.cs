using System;
using System.Collections.Generic;
using System.Linq;
using ECR_API.Message.Composer;

namespace ECR_API.Message.Decomposer
{
    /// <summary>
    /// Takes the frames SerialMessageComposer makes out of the received bytes. A frame whose
    /// checksum does not match is dropped (the sender repeats what it sees unacknowledged); an ACK
    /// between frames is reported through Acknowledged.
    /// </summary>
    public class SerialMessageDecomposer : P2EMessageDecomposer
    {
        private readonly ChecksumCalculator checksum = new LrcChecksumCalculator();
        private readonly List<byte> frame = new List<byte>();
        private bool inFrame;

        internal event Action Acknowledged;

        internal override void Reset()
        {
            frame.Clear();
            inFrame = false;
        }

        internal override IList<byte[]> Decompose(byte[] data)
        {
            List<byte[]> messages = new List<byte[]>();
            foreach (byte b in data)
            {
                if (!inFrame)
                {
                    if (b == SerialMessageComposer.STX)
                    {
                        inFrame = true;
                    }
                    else if (b == SerialMessageComposer.ACK && Acknowledged != null)
                    {
                        Acknowledged();
                    }
                    continue;
                }
                frame.Add(b);
                // The checksum byte follows ETX; the frame is whole once it is there.
                if (frame.Count >= 1 + checksum.ChecksumSize && frame[frame.Count - 1 - (int)checksum.ChecksumSize] == SerialMessageComposer.ETX)
                {
                    byte[] checkedPart = frame.Take(frame.Count - (int)checksum.ChecksumSize).ToArray();
                    if (checksum.CalculateChecksum(checkedPart).SequenceEqual(frame.Skip(checkedPart.Length)))
                    {
                        messages.Add(checkedPart.Take(checkedPart.Length - 1).ToArray());
                    }
                    Reset();
                }
            }
            return messages;
        }
    }
}
