namespace Albeno.Commons.Communication
{
    using System;
    using System.IO.Ports;

    /// <summary>
    /// Configuration of serial port.
    /// </summary>
    public class SerialPortConfiguration : ISerialPortConfiguration
    {
        /// <summary>
        /// Plain settings holder. No values are checked here, and invalid ones only fail when the
        /// SerialPort is created or opened.
        /// </summary>
        private string name;
        private int baudRate;
        private Parity parity;
        private int dataBits;
        private StopBits stopBits;
        private int timeout;

        #region ISerialPortConfiguration

        /// <summary>
        /// Serial port name
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Serial port baud rate. 
        /// </summary>
        public int BaudRate
        {
            get
            {
                return this.baudRate;
            }
            set
            {
                this.baudRate = value;
            }
        }

        /// <summary>
        /// Serial port parity.
        /// </summary>
        public Parity Parity
        {
            get
            {
                return this.parity;
            }

            set
            {
                this.parity = value;
            }
        }

        /// <summary>
        /// Serial port data bits.
        /// </summary>
        public int DataBits
        {
            get
            {
                return this.dataBits;
            }

            set
            {
                this.dataBits = value;
            }
        }

        /// <summary>
        /// Serial port stop bits.
        /// </summary>
        public StopBits StopBits
        {
            get
            {
                return this.stopBits;
            }

            set
            {
                this.stopBits = value;
            }
        }

        #endregion

        /// <summary>
        /// Milliseconds that the synchronous Receive waits for a whole message. It is not part of
        /// the port settings and is left out of ToString.
        /// </summary>
        public int Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                this.timeout = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("Serial Port: {0}, BaudRate = {1}, DataBits = {2}, Parity = {3}, StopBits = {4}", this.name, this.baudRate, this.dataBits, this.parity, this.stopBits);
        }
    }
}
