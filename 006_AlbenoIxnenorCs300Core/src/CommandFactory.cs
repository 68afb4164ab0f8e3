/*
 * Builds, once per instance, one graph of commands that all share the same scale manager, and
 * hands out parts of it. Scale data is read through a repeatable command wrapping a checking
 * command, which wraps the plain request. Unit data goes through a checking command whose checksum
 * step is the checksum-then-read sequence. Status and checksum commands are created fresh on each
 * call, while the unit data and scale data commands returned are the same shared instances every
 * time.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class CommandFactory : ICommandFactory
    {
        private readonly IScaleManager manager;

        private readonly GetScaleDataCommand getScaleDataCommand;
        private readonly ChecksumSequenceCommand checksumSequenceCommand;
        private readonly GetScaleDataCheckingCommand getScaleDataCheckingCommand;
        private readonly IGetScaleDataCommand getScaleDataRepeatableCommand;

        private readonly SetUnitDataCommand setUnitDataCommand;
        private readonly SetUnitDataCheckingCommand setUnitDataCheckingCommand;

        private readonly IGetStatusInformationCommand getStatusInformationCommand;
        private readonly IErrorMapper errorMapper;

        public CommandFactory(IScaleManager manager, IConfiguration configuration)
        {
            this.manager = manager;

            getScaleDataCommand = new GetScaleDataCommand(this.manager);
            setUnitDataCommand = new SetUnitDataCommand(this.manager);
            SendChecksumCommand sendChecksumCommand = new SendChecksumCommand(this.manager);
            checksumSequenceCommand = new ChecksumSequenceCommand(sendChecksumCommand, getScaleDataCommand);
            getStatusInformationCommand = new GetStatusInformationCommand(this.manager);
            errorMapper = new ErrorMapper();

            // The scale data path answers a checksum request with a bare send, unlike the unit
            // data path below.
            getScaleDataCheckingCommand = new GetScaleDataCheckingCommand(getScaleDataCommand, sendChecksumCommand, getStatusInformationCommand, errorMapper, configuration.Checksum);
            // MeasurementTimeout is in seconds and the retry period in milliseconds, so the
            // default 5 becomes 5000 ms.
            getScaleDataRepeatableCommand = new GetScaleDataRepeatableCommand(getScaleDataCheckingCommand, configuration.MeasurementTimeout * 1000);

            setUnitDataCheckingCommand = new SetUnitDataCheckingCommand(setUnitDataCommand, checksumSequenceCommand, getStatusInformationCommand, errorMapper, configuration.Checksum);
        }

        #region ICommandFactory Members

        public IGetStatusInformationCommand CreateGetStatusInformationCommand()
        {
            return new GetStatusInformationCommand(manager);
        }

        public ISendChecksumCommand CreateSendChecksumCommand()
        {
            return new SendChecksumCommand(manager);
        }

        public ISetUnitDataCommand CreateSetUnitDataCommand()
        {
            return setUnitDataCheckingCommand;
        }

        public IGetScaleDataCommand CreateGetScaleDataCommand()
        {
            return getScaleDataRepeatableCommand;
        }

        #endregion
    }
}
