/*
 * Holds a serial port number and a baud rate as integers. Both are 0 until set and take any value
 * without range checks.
 */
namespace Albeno.Pos.Configuration
{
    class SerialPortReaderConfiguration : ISerialPortReaderConfiguration
    {
        private int port;
        private int baudRate;

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }
    }
}
