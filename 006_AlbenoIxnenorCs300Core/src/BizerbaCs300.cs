/*
 * Public entry point to the scale: Create wires a command factory over a connected scale manager,
 * and each call takes a command from that factory and runs it. SetUnitData and GetScaleData go
 * through checking commands, so checksum requests are answered and NotOk replies become thrown
 * exceptions. GetLastError queries the scale's status directly.
 */
using System.IO.Ports;

using Albeno.Commons.Communication;
using Albeno.Commons.Binary;

namespace Albeno.Ixnenor.Cs300.Core
{
    public class BizerbaCs300
    {
        private readonly ICommandFactory commandFactory;
        private readonly IScaleDataAdapter scaleDataAdapter;

        internal BizerbaCs300(ICommandFactory commandFactory, IScaleDataAdapter scaleDataAdapter)
        {
            this.commandFactory = commandFactory;
            this.scaleDataAdapter = scaleDataAdapter;
        }

        public void SetUnitData(Unit unit)
        {
            ISetUnitDataCommand command = commandFactory.CreateSetUnitDataCommand();
            command.SetUnitData(unit);
        }

        public ScaleData GetScaleData()
        {
            IGetScaleDataCommand command = commandFactory.CreateGetScaleDataCommand();
            Response response = command.GetScaleData();
            // The reply must be a MeasuringResponse; any other response type fails this cast with
            // InvalidCastException.
            return scaleDataAdapter.Get((MeasuringResponse)response);
        }

        public ErrorType GetLastError()
        {
            Response response = commandFactory.CreateGetStatusInformationCommand().GetStatusInformation();

            // Only a status record carries an error; a plain ACK or NAK reply yields NoError.
            if (response.GetType() == typeof(StatusInformationResponse))
            {
                return ((StatusInformationResponse)response).Error;
            }

            return ErrorType.NoError;
        }

        public static BizerbaCs300 Create(IConfiguration configuration)
        {
            ICommandFactory commandFactory
                = new CommandFactory(new ScaleManagerFactory().Create(configuration), configuration);

            IScaleDataAdapter scaleDataAdapter = new ScaleDataAdapter();

            return new BizerbaCs300(commandFactory, scaleDataAdapter);
        }
    }
}
