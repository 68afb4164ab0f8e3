/*
 * Wraps a checksum send so that a scale data request follows straight after it, and returns that
 * second reply; the checksum reply itself is dropped. CommandFactory hands it to
 * SetUnitDataCheckingCommand as its checksum step.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ChecksumSequenceCommand : ISendChecksumCommand
    {
        private readonly ISendChecksumCommand checksumCommand;
        private readonly IGetScaleDataCommand getScaleDataCommand;

        public ChecksumSequenceCommand(ISendChecksumCommand checksumCommand, IGetScaleDataCommand getScaleDataCommand)
        {
            this.checksumCommand = checksumCommand;
            this.getScaleDataCommand = getScaleDataCommand;
        }

        #region ISendChecksumCommand Members

        public Response SendChecksum(ushort checksum, byte leftRotation, byte rightRotation)
        {
            checksumCommand.SendChecksum(checksum, leftRotation, rightRotation);
            return getScaleDataCommand.GetScaleData();
        }

        #endregion
    }
}
