/*
 * Sends unit data and handles the two non-data outcomes. A checksum request is answered and the
 * unit data sent once more, and a NotOk reply leads to a status query whose error is thrown as the
 * mapped exception. As wired by CommandFactory, the checksum step is ChecksumSequenceCommand, so a
 * scale data request also goes out before the resend.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class SetUnitDataCheckingCommand : ISetUnitDataCommand
    {
        private readonly ISetUnitDataCommand setUnitDataCommand;

        private readonly ISendChecksumCommand sendChecksumCommand;
        private readonly IGetStatusInformationCommand getStatusInformationCommand;
        private readonly IErrorMapper errorMapper;
        private readonly ushort checksum;

        public SetUnitDataCheckingCommand(
            ISetUnitDataCommand setUnitDataCommand,
            ISendChecksumCommand sendChecksumCommand,
            IGetStatusInformationCommand getStatusInformationCommand,
            IErrorMapper errorMapper,
            ushort checksum)
        {
            this.setUnitDataCommand = setUnitDataCommand;

            this.sendChecksumCommand = sendChecksumCommand;
            this.getStatusInformationCommand = getStatusInformationCommand;
            this.errorMapper = errorMapper;
            this.checksum = checksum;
        }

        #region ISetUnitDataCommand Members

        public Response SetUnitData(Unit unit)
        {
            Response response = setUnitDataCommand.SetUnitData(unit);

            // Only one checksum round is done; a second checksum request after the resend is
            // returned as is.
            if (response.Status == ResponseStatusType.ChecksumRequested)
            {
                sendChecksumCommand.SendChecksum(
                    checksum,
                    ((ChecksumResponse)response).LeftRotation,
                    ((ChecksumResponse)response).RightRotation);

                // Set unit data again.
                response = setUnitDataCommand.SetUnitData(unit);
            }
            
            if (response.Status == ResponseStatusType.NotOk)
            {
                // The cast assumes the status query is answered with a status record.
                var errorResponse = (StatusInformationResponse)getStatusInformationCommand.GetStatusInformation();
                throw errorMapper.CreateException(errorResponse.Error);
            }

            return response;
        }

        #endregion
    }
}
