/*
 * Builds the scale manager once per factory instance. It configures the serial port, sets up
 * message delimiters, creates the communicator and all collaborators, connects, and caches the
 * result for later Create calls. Dispose disconnects the communicator if one was created.
 */
using System;
using System.IO.Ports;

using Albeno.Commons.Communication;
using Albeno.Commons.Binary;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ScaleManagerFactory : IDisposable
    {
        private readonly ICommunicatorFactory factory;
        private ICommunicator communicator;
        private ScaleManager manager;

        public ScaleManagerFactory()
        {
            factory = new CommunicatorFactory();
        }

        public ScaleManager Create(IConfiguration configuration)
        {
            if (manager == null)
            {
                // Fixed line settings of 9600 baud, odd parity, 7 data bits and one stop bit; only
                // the port name and timeout come from configuration.
                ISerialPortConfiguration serialPortConfiguration = new SerialPortConfiguration();
                serialPortConfiguration.Name = configuration.SerialPortName;
                serialPortConfiguration.BaudRate = 9600;
                serialPortConfiguration.Parity = Parity.Odd;
                serialPortConfiguration.DataBits = 7;
                serialPortConfiguration.StopBits = StopBits.One;
                ((ICommunicatorConfiguration)serialPortConfiguration).Timeout = configuration.CommunicationTimeout;

                // ACK, NAK and ETX, the bytes ResponseDeserializer checks as a reply's first or
                // last byte, are registered here as delimiters for the communicator's message
                // builder.
                IBinaryMessageBuilder builder = new BinaryMessageBuilder();
                builder.AddDelimiter(new byte[] { (byte)EndCharacter.ACK });
                builder.AddDelimiter(new byte[] { (byte)EndCharacter.NAK });
                builder.AddDelimiter(new byte[] { (byte)EndCharacter.ETX });

                communicator = factory.Create(serialPortConfiguration, builder);

                ScaleManager created = new ScaleManager(
                    new UnitValidator(), 
                    new Crc16(), 
                    new BitwiseRotator(),
                    new RequestSerializerFactory(),
                    communicator, 
                    new ResponseDeserializer(new ErrorMapper()));

                // The port opens only after the manager is built. The manager is cached only once
                // Connect succeeds, so a retry connects again.
                communicator.Connect();
                manager = created;
            }

            return manager;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // There is nothing to disconnect if Create never ran.
            if (communicator != null)
            {
                communicator.Disconnect();
            }
        }

        #endregion
    }
}
