/*
 * Reads codes from a barcode or QR scanner through SerialPort rather than raw Win32 calls. Start
 * builds an 8N1 port configuration and a binary message builder that splits on the caller's
 * delimiter. It then connects a SerialPortBarCodeScannerCommunicator, which feeds the builder.
 * Each completed message is decoded as UTF-8 and raised through ReadBuffer on a new thread,
 * carrying the delimiter so handlers can use BufferTrim. Started and IsQR read through to the
 * current communicator, so neither reflects anything until Start succeeds.
 */
using System;
using System.Threading;
using System.Text;
using Albeno.Commons.Binary;
using Albeno.Commons.Communication;

namespace Albeno.Pos.Devices
{
    internal class ReaderQR
    {
        #region Content
        // Communication
        private bool started = false;
        private Thread workerThread = null;
        private uint _Read = 0;
        private ManualResetEvent _Event = new ManualResetEvent(false);
        #endregion

        private ICommunicator communicator;

        private byte[] delimiter;

        /// <summary>
        /// True only while a communicator exists; Stop and a failed Connect set it to null, which
        /// lets Start run again.
        /// </summary>
        internal bool Started { get => communicator != null && communicator.SerialPort != null; }

        /// <summary>
        /// Forwards to the communicator, so it must be set after Start. Before Start the setter
        /// does nothing, and each Start creates a new communicator whose mode starts as false,
        /// discarding any earlier value.
        /// </summary>
        internal bool IsQR
        {
            get => communicator is SerialPortBarCodeScannerCommunicator ? ((SerialPortBarCodeScannerCommunicator)communicator).IsQR : false;
            set
            {
                if (communicator is SerialPortBarCodeScannerCommunicator)
                {
                    ((SerialPortBarCodeScannerCommunicator)communicator).IsQR = value;
                }
            }
        }
        internal bool AllowAllLetters { get; set; }

        public ReaderQR()
        {
        }


        /// <summary>
        /// Returns null on success. It returns an error if already started, if the port is null or
        /// outside 1 to ComPortMaxValue, if Connect throws CommunicationException (with a message
        /// naming the port), or on any other exception.
        /// </summary>
        public Errors Start(Serials.Port port, byte[] delimiter)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Staring reader on port = {0}, baudRate = {1}",
                    port.PortNumber, port.BaudRate);
            }

            try
            {
                if (!Started)
                {
                    // Check port number
                    if (port == null || port.PortNumber < 1 || port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
                        return new Errors(Errors.Error.ERROR_CANT_OPEN_SERIAL_PORT);

                    ISerialPortConfiguration serialPortConfiguration = new SerialPortConfiguration();
                    serialPortConfiguration.BaudRate = (int)port.BaudRate;
                    serialPortConfiguration.Name = string.Format("COM{0}", port.PortNumber);
                    serialPortConfiguration.Parity = System.IO.Ports.Parity.None;
                    serialPortConfiguration.DataBits = 8;
                    serialPortConfiguration.StopBits = System.IO.Ports.StopBits.One;
                    // Bounds the communicator's synchronous Receive wait, in milliseconds; the
                    // port's own read and write timeouts are fixed separately.
                    serialPortConfiguration.Timeout = 1000;

                    IBinaryMessageBuilder messageBuilder = new BinaryMessageBuilder();
                    this.delimiter = delimiter;
                    // The builder cuts incoming bytes into messages at this delimiter and raises
                    // MessageReceived for each one.
                    messageBuilder.AddDelimiter(delimiter);
                    // Subscribed here directly; the communicator also subscribes to the same
                    // builder for its own Received event.
                    messageBuilder.MessageReceived += new MessageReceivedEventHandler(this.BinaryMessageBuilder_MessageReceived);

                    this.communicator = new SerialPortBarCodeScannerCommunicator(serialPortConfiguration, messageBuilder);

                    try
                    {
                        this.communicator.Connect();
                    }
                    catch (CommunicationException)
                    {
                        // The communicator is closed before being dropped, so the port object it
                        // created is released.
                        this.communicator.Disconnect();
                        this.communicator = null;
                        return new Errors(string.Format("Serijska komunikacija QR čitača nije uspostavljena. Proverite konfiguraciju ({0})", serialPortConfiguration.Name));
                    }

                    return null;
                }
                return new Errors(Errors.Error.ERROR_CANT_OPEN_SERIAL_PORT);
            }
            catch (Exception ex)
            {
                return new Errors(Errors.Error.ERROR_CANT_OPEN_SERIAL_PORT);
            }
        }


        public void Stop()
        {
            if (Started)
            {
                communicator.Disconnect();
                communicator = null;
            }
        }

        public delegate void ReaderEventHandler(object sender, ReaderEventArgs e);
        public event ReaderEventHandler ReadBuffer;


        /// <summary>
        /// Decoding or dispatch exceptions are swallowed here, so they never propagate back into
        /// the message builder.
        /// </summary>
        private void BinaryMessageBuilder_MessageReceived(byte[] bytes)
        {
            try
            {
                Encoding encoding = Encoding.UTF8;
                string text = encoding.GetString(bytes);
                Worker(text);
            }
            catch (Exception)
            {
            }
        }
        private void Worker(string texter)
        {
            try
            {
                    OnReadBuffer(new ReaderEventArgs(texter, delimiter));
            }
            catch
            {
            }
        }


        /// <summary>
        /// A new thread per message keeps handlers off the receive path; handlers for successive
        /// messages may overlap.
        /// </summary>
        protected virtual void OnReadBuffer(ReaderEventArgs args)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(OnReadBufferThread));
            thread.Start(args);
        }


        protected virtual void OnReadBufferThread(object arguments)
        {
            if (ReadBuffer != null)
            {
                ReadBuffer(this, (ReaderEventArgs)arguments);
            }
        }
    }
}
