/*
 * Builds the five-byte status query: ENQ, STX, the status record number written over bytes 2–3,
 * then ETX. Unlike the checksum frame, it has no ESC or data.
 */
using System;
using System.Text;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class StatusInformationRequestSerializer : IStatusInformationRequestSerializer
    {
        #region IStatusInformationRequestSerializer Members

        public byte[] Serialize()
        {
            var bytes = new byte[] { (byte)StartCharacter.ENQ, (byte)StartCharacter.STX, 0x30, 0x30, (byte)EndCharacter.ETX };

            Encoding.ASCII.GetBytes(RecordNumber.StatusInfo).CopyTo(bytes, 2);

            return bytes;
        }

        #endregion
    }
}
