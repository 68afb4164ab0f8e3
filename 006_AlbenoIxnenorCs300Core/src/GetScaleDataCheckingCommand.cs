/*
 * Runs a scale data request and handles the two non-data outcomes. A checksum request is answered
 * and the request repeated once, and a NotOk reply leads to a status query whose error is thrown
 * as the mapped exception. Replies with any other status are returned unchanged.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class GetScaleDataCheckingCommand : IGetScaleDataCommand
    {
        private readonly IGetScaleDataCommand getScaleDataCommand;
        
        private readonly ISendChecksumCommand sendChecksumCommand;
        private readonly IGetStatusInformationCommand getStatusInformationCommand;
        private readonly IErrorMapper errorMapper;
        private readonly ushort checksum;

        public GetScaleDataCheckingCommand(
            IGetScaleDataCommand getScaleDataCommand,
            ISendChecksumCommand sendChecksumCommand,
            IGetStatusInformationCommand getStatusInformationCommand,
            IErrorMapper errorMapper,
            ushort checksum)
        {
            this.getScaleDataCommand = getScaleDataCommand;

            this.sendChecksumCommand = sendChecksumCommand;
            this.getStatusInformationCommand = getStatusInformationCommand;
            this.errorMapper = errorMapper;
            this.checksum = checksum;
        }

        #region IGetScaleDataCommand Members

        public Response GetScaleData()
        {
            Response response = getScaleDataCommand.GetScaleData();

            // Only one checksum round is done; if the repeated request again asks for a checksum,
            // that reply passes through as is. The checksum send's own reply is not examined.
            if(response.Status == ResponseStatusType.ChecksumRequested)
            {
                sendChecksumCommand.SendChecksum(
                    checksum,
                    ((ChecksumResponse)response).LeftRotation,
                    ((ChecksumResponse)response).RightRotation);

                // Get scale data again.
                response = getScaleDataCommand.GetScaleData();
            }

            if (response.Status == ResponseStatusType.NotOk)
            {
                // The cast assumes the scale answers the status query with a status record.
                var errorResponse = (StatusInformationResponse)getStatusInformationCommand.GetStatusInformation();
                throw errorMapper.CreateException(errorResponse.Error);
            }

            return response;
        }

        #endregion
    }
}
