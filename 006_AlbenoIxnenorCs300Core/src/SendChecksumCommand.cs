/*
 * Forwards a checksum answer to the shared scale manager, which does the CRC and rotations. It is
 * used bare on the scale data path and inside ChecksumSequenceCommand on the unit data path.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class SendChecksumCommand : ISendChecksumCommand
    {
        private readonly IScaleManager manager;

        public SendChecksumCommand(IScaleManager manager)
        {
            this.manager = manager;
        }

        #region ISendChecksumCommand Members

        public Response SendChecksum(ushort checksum, byte leftRotation, byte rightRotation)
        {
            return manager.SendChecksum(checksum, leftRotation, rightRotation);
        }

        #endregion
    }
}
