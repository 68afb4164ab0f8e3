/*
 * Sends bytes over a serial port and turns incoming bytes into whole messages through an
 * IBinaryMessageBuilder. Raw reads come from the DataReceived event, or from a polling thread on
 * Mono, and are appended to the builder. The builder calls back MessageReceived for each complete
 * message. That callback stores the message in a shared field, signals a waiting synchronous
 * reader and raises Received. Two AutoResetEvents hand a message between threads: one tells
 * Receive() that a message is ready, the other tells the builder callback that the previous
 * message has been taken. Send clears any stale message before writing, so the reply it returns
 * belongs to that request.
 */
namespace Albeno.Commons.Communication
{
    using System;
    using System.IO.Ports;
    using System.Threading;
    using Albeno.Commons.Binary;

    /// <summary>
    /// Provides serial port communication.
    /// </summary>
    internal class SerialPortCommunicator : ICommunicator
    {
        private readonly SerialPort port;
        private readonly ISerialPortConfiguration configuration;
        private readonly IBinaryMessageBuilder messageBuilder;

        /// <summary>
        /// Object used for synchronized reading.
        /// </summary>
        private readonly object synchronizationObject = new object();

        /// <summary>
        /// Received bytes.
        /// </summary>
        private byte[] received;

        /// <summary>
        /// Used for synchronized sending and receiving.
        /// </summary>
        private readonly AutoResetEvent receiveWaitHandle;

        /// <summary>
        /// Used for releasing receiving thread when message has been received and synchronized reading has completed.
        /// </summary>
        private readonly AutoResetEvent messageReceivedWaitHandle;

        /// <summary>
        /// Initializes a new instance of the SerialPortCommunicator class.
        /// </summary>
        internal SerialPortCommunicator(ISerialPortConfiguration configuration, IBinaryMessageBuilder messageBuilder)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Instantiating SerialPortCommunicator, with configuration {0}.", configuration);
            }

            this.port = new SerialPort(configuration.Name, configuration.BaudRate, configuration.Parity, configuration.DataBits, configuration.StopBits);
            // These fixed 1000 ms limits apply to raw port reads and writes. They are separate
            // from configuration.Timeout, which limits how long message handover waits.
            this.port.ReadTimeout = 1000;
            this.port.WriteTimeout = 1000; 
            this.port.DataReceived += Receive;

            this.configuration = configuration;
            this.messageBuilder = messageBuilder;
            this.messageBuilder.MessageReceived += MessageReceived;

            // The receive handle starts unset because no message exists yet. The message-taken
            // handle starts set so the first completed message is stored without waiting.
            this.receiveWaitHandle = new AutoResetEvent(false);
            this.messageReceivedWaitHandle = new AutoResetEvent(true);
        }

        /// <summary>
        /// Gets value of the underlying SerialPort.
        /// </summary>
        public SerialPort SerialPort
        {
            get
            {
                return this.port;
            }
        }

        /// <summary>
        /// Timeout for synchronous sending/receiving.
        /// </summary>
        public int Timeout
        {
            get
            {
                return this.configuration.Timeout;
            }

            set
            {
                // Writes through to the configuration object passed in, so anything else holding
                // that object sees the new value. It is in milliseconds, because it is passed to
                // WaitOne.
                this.configuration.Timeout = value;
            }
        }

        #region ICommunicator Members


        public void Connect()
        {
            try
            {
                this.port.Open();
            }
            catch(Exception ex)
            {
                // Any failure to open the port, such as a missing or busy port, surfaces as a
                // CommunicationException with the original as the inner exception.
                throw new CommunicationException(ex.Message, ex);
            }

            // Mono raises no DataReceived on Linux, so a background thread reads the port instead.
            if (Type.GetType("Mono.Runtime") != null)
            {
                new Thread(this.ReadWithoutEvent) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Hands each arrival to the DataReceived handler until the port is closed or fails.
        /// </summary>
        private void ReadWithoutEvent()
        {
            try
            {
                // Polls every 10 ms while the port is open. Disconnect closes the port, which ends
                // the loop.
                while (this.port.IsOpen)
                {
                    if (this.port.BytesToRead > 0)
                    {
                        // Passes null event arguments, which Receive(object,
                        // SerialDataReceivedEventArgs) does not read.
                        this.Receive(this, null);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is InvalidOperationException)
            {
                Logger.Log.Warn("Reading the port has stopped.", e);
            }
        }

        private void MessageReceived(byte[] bytes)
        {
            
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Message has been completed. Received bytes {0}.", ByteArrayHexFormatter.Format(bytes));
            }

            Logger.Log.Debug("Waiting for receiving thread to complete reading operation.");
            // Waits, at most the configured timeout, for the previous message to be taken by
            // Receive(), so a new message does not at once overwrite one that has not been read yet.
            this.messageReceivedWaitHandle.WaitOne(this.configuration.Timeout);

            // The message is stored under the same lock that Send and Receive() use. The signal is
            // set only after that, so a woken reader always finds the message.
            lock (this.synchronizationObject)
            {
                this.received = bytes;
            }

            this.receiveWaitHandle.Set();

            OnReceived(new BytesEventArguments(received));

            Logger.Log.Debug("Receiving message thread has completed receiving operation. Receive wait handle has been released.");
        }

        private void Receive(object sender, SerialDataReceivedEventArgs e)
        {
            Logger.Log.Info("Receiving bytes.");
            // Reads at most 255 bytes per call. With 300 bytes pending, this call takes 255 and
            // the other 45 are read on the next event or poll. If no byte arrives within the 1000
            // ms ReadTimeout, SerialPort.Read throws a TimeoutException.
            var buffer = new byte[255];
            int bytesAvailable = this.port.Read(buffer, 0, 255);
           
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("{0} bytes have been received.", bytesAvailable);
            }

            var received = new byte[bytesAvailable];
            Logger.Log.Debug("Copying bytes.");
            // Copies only the bytes actually read, so unused buffer space never reaches the
            // builder.
            Array.Copy(buffer, received, bytesAvailable);

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Received bytes: {0}. Appending to the message builder.", ByteArrayHexFormatter.Format(received));
            }

            // The builder may call MessageReceived on this same thread. That call can block for up
            // to configuration.Timeout while the previous message is still unread.
            this.messageBuilder.Append(received);
        }

        /// <summary>
        /// Asynchronously sending.
        /// </summary>
        /// <param name="bytes">bytes to send</param>
        public void SendOnly(byte[] bytes)
        {
            if(Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Sending bytes {0}.", ByteArrayHexFormatter.Format(bytes));
            }

            // Writes directly, with no message handover. If the port cannot accept the bytes
            // within the 1000 ms WriteTimeout, SerialPort.Write throws.
            this.port.Write(bytes, 0, bytes.Length);
        }

        public byte[] Send(byte[] bytes)
        {
            // Drops any unread earlier message and releases the builder callback that may be
            // waiting on it. It also resets the receive signal, so Receive() waits for the reply
            // to this request, not for a signal left from before.
            lock (this.synchronizationObject)
            {
                if (this.received != null)
                {
                    this.received = null;
                    this.messageReceivedWaitHandle.Set();
                }

                this.receiveWaitHandle.Reset();
            }

            // Clearing runs before writing so that a fast reply, stored by the callback during the
            // write, is not wiped.
            this.SendOnly(bytes);

            return this.Receive();
        }

        /// <summary>
        /// Synchronously receiving bytes.
        /// </summary>
        /// <returns>received bytes</returns>
        public byte[] Receive()
        {
            Logger.Log.Info("Receiving.");

            Logger.Log.Debug("Waiting for receiving message thread to complete receiving operation.");
            // The boolean result is ignored. A timeout is detected by the null check below
            // instead. A configuration.Timeout of 0 returns at once, and -1 waits without limit.
            this.receiveWaitHandle.WaitOne(this.configuration.Timeout);
            byte[] toReturn;
            lock (this.synchronizationObject)
            {
                if (this.received == null)
                {
                    Logger.Log.ErrorFormat("Synchronous reading timeout has expired.");
                    throw new CommunicationTimeout(string.Format("No message has been received within {0} ms.", this.configuration.Timeout));
                } 
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Response {0} has been read. Synchronous sending has been completed.", ByteArrayHexFormatter.Format(this.received));
                }
 
                // The caller gets its own copy. Setting the field to null afterwards marks the
                // message as taken.
                toReturn = (byte[]) this.received.Clone();
              
                this.received = null;
            }

            // Signals the builder callback that the slot is free, so a message waiting behind this
            // one can now be stored.
            this.messageReceivedWaitHandle.Set();
            Logger.Log.Debug("Receiving thread has completed receiving operation. Message receive wait handle has been released. Returning received bytes.");

            return (toReturn);
        }

        public event BytesReceivedEventHandler Received;

        private void OnReceived(BytesEventArguments arguments)
        {
            var handlers = this.Received;
            if(handlers != null)
            {
                handlers(this, arguments);
            }
        }

        public void Disconnect()
        {
            this.port.Close();
        }

        #endregion
    }
}
