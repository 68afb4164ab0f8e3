/*
 * Settings with defaults that the factories read: the serial port name, the communication timeout
 * handed to the serial port configuration, and the measurement timeout in seconds that
 * CommandFactory turns into a millisecond retry period.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    public class Configuration : IConfiguration
    {
        private string serialPortName = "COM1";
        private int measurementTimeout = 5;
        private int communicationTimeout = 500;

        public string SerialPortName
        {
            get { return serialPortName; }
            set { serialPortName = value; }
        }

        public ushort Checksum 
        {
            // Fixed value with no setter; it is the checksum sent in answer to every checksum
            // request.
            get { return 0x1111; }            
        }

        public int CommunicationTimeout
        {
            get { return communicationTimeout; }
            set { communicationTimeout = value; }
        }

        public int MeasurementTimeout
        {
            get { return measurementTimeout; }
            set { measurementTimeout = value; }
        }
    }
}
