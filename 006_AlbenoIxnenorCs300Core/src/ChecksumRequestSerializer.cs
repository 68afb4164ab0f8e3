/*
 * Builds the 14-byte checksum frame the scale manager sends. It is ENQ, STX, the record number at
 * bytes 2–3 and ESC at 4, then the checksum and correction value as four upper-case hex ASCII
 * digits each at 5–8 and 9–12, closed by ETX.
 */
using System;
using System.Text;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ChecksumRequestSerializer : IChecksumRequestSerializer
    {
        #region IChecksumRequestSerializer Members

        public byte[] Serialize(ushort checksum, ushort correctionValue)
        {
            var bytes = new byte[] { (byte)StartCharacter.ENQ, (byte)StartCharacter.STX, 0x30, 0x30, (byte)EndCharacter.ESC, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, (byte)EndCharacter.ETX };

            Encoding.ASCII.GetBytes(RecordNumber.ChecksumRequest).CopyTo(bytes, 2);
            // X4 pads to four digits, so 0x00AB becomes "00AB", and a ushort never needs more than
            // four.
            Encoding.ASCII.GetBytes(checksum.ToString("X4")).CopyTo(bytes, 5);
            Encoding.ASCII.GetBytes(correctionValue.ToString("X4")).CopyTo(bytes, 9);

            return bytes;
        }

        #endregion
    }
}
