/*
 * Wraps a System.IO.Ports.SerialPort as an ICommunicator for a scanner that only sends. Bytes
 * arriving on the port go through Receive, which keeps only digits and control bytes outside QR
 * mode, and are then appended to the message builder. When the builder completes a message,
 * MessageReceived stores it under a lock, signals the wait handle and raises Received. The
 * synchronous Receive() waits on that handle and takes the stored message. Connect must be called
 * before any data flows, and Disconnect closes the port.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Albeno.Commons.Binary;
using Albeno.Commons.Communication;

namespace Albeno.Pos.Devices
{
    internal class SerialPortBarCodeScannerCommunicator : ICommunicator
    {
        private readonly SerialPort port;

        private readonly ISerialPortConfiguration configuration;

        private readonly IBinaryMessageBuilder messageBuilder;

        /// <summary>
        /// Last completed message, shared between MessageReceived and the synchronous Receive(); it
        /// is guarded by synchronizationObject and cleared once taken.
        /// </summary>
        private byte[] received;

        /// <summary>
        /// AutoResetEvent: each Set releases one waiting Receive() call and then resets itself.
        /// </summary>
        private readonly AutoResetEvent receiveWaitHandle;

        private readonly object synchronizationObject = new object();

        internal SerialPortBarCodeScannerCommunicator(
            ISerialPortConfiguration configuration,
            IBinaryMessageBuilder messageBuilder)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Instantiating SerialPortCommunicator, with configuration {0}.", configuration);
            }

            this.port = new SerialPort(
                configuration.Name,
                configuration.BaudRate,
                configuration.Parity,
                configuration.DataBits,
                configuration.StopBits);
            // Fixed at 1000 ms regardless of configuration.Timeout, which only bounds the
            // synchronous Receive() wait.
            this.port.ReadTimeout = 1000;
            this.port.WriteTimeout = 1000;
            // DataReceived fires on a SerialPort worker thread, so Receive and MessageReceived run
            // off the caller's thread.
            this.port.DataReceived += this.Receive;
            this.configuration = configuration;
            this.messageBuilder = messageBuilder;
            this.messageBuilder.MessageReceived += this.MessageReceived;

            this.receiveWaitHandle = new AutoResetEvent(false);
        }

        public SerialPort SerialPort { get => this.port; }

        public int Timeout { get => this.configuration.Timeout; set => this.configuration.Timeout = value; }

        /// <summary>
        /// Wraps any open failure, such as a busy or missing port or bad settings, in
        /// CommunicationException, which ReaderQR catches.
        /// </summary>
        public void Connect()
        {
            try
            {
                this.port.Open();
            }
            catch (Exception exception)
            {
                throw new CommunicationException(exception.Message, exception);
            }

            // Mono raises no DataReceived on Linux, so a background thread reads the port instead.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // A background thread does not keep the process alive, and it ends when Disconnect
                // closes the port.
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
                // Polls every 10 ms while no bytes are waiting; IsOpen turning false after
                // Disconnect ends the loop.
                while (this.port.IsOpen)
                {
                    if (this.port.BytesToRead > 0)
                    {
                        // Passes null event arguments, which Receive does not use.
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

        /// <summary>
        /// Called by the builder for each completed message.
        /// </summary>
        private void MessageReceived(byte[] bytes)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Message has been completed. Received bytes {0}.", ByteArrayHexFormatter.Format(bytes));
            }

            Logger.Log.Debug("Waiting for receiving thread to complete reading operation.");

            lock (this.synchronizationObject)
            {
                // Overwrites any message that Receive() has not yet taken, so only the latest one
                // is kept.
                this.received = bytes;
            }

            // Signalling before raising Received lets a waiting Receive() resume without waiting
            // for the event handlers.
            this.receiveWaitHandle.Set();
            this.OnReceived(new BytesEventArguments(this.received));
            Logger.Log.Debug("Receiving message thread has completed receiving operation. Receive wait handle has been released.");
        }

        private void Receive(object sender, SerialDataReceivedEventArgs e)
        {
            Logger.Log.Info("Receiving bytes.");

            // Reads at most 255 bytes per call; anything more stays queued for the next
            // DataReceived or poll.
            byte[] readBuffer = new byte[255];
            int numberOfBytes = this.port.Read(readBuffer, 0, 255);

            // When not in QR mode, the digits and control bytes (such as the end mark) read are
            // squeezed out to the front of the buffer, and numberOfBytes is reduced to the bytes
            // kept. Example: "1a2\r" read gives "12\r".
            if (!IsQR)
            {
                int pom = 0;
                byte[] arrayPom = new byte[readBuffer.Length];

                foreach (var item in readBuffer.Take(numberOfBytes))
                {
                    if (char.IsDigit((char)item) || char.IsControl((char)item))
                    {
                        arrayPom[pom++] = item;
                    }
                }

                Array.Copy(arrayPom, readBuffer, pom);
                numberOfBytes = pom;
            }

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("{0} bytes have been received.", numberOfBytes);
            }

            byte[] receivedBytes = new byte[numberOfBytes];

            Logger.Log.Debug("Copying bytes.");

            Array.Copy(readBuffer, receivedBytes, numberOfBytes);

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Received bytes: {0}. Appending to the message builder.", ByteArrayHexFormatter.Format(receivedBytes));
            }

            this.messageBuilder.Append(receivedBytes);
        }

        public void SendOnly(byte[] bytes)
        {

        }

        public byte[] Send(byte[] bytes)
        {
            return null;
        }

        /// <summary>
        /// Waits up to configuration.Timeout milliseconds for a message and returns a copy of it.
        /// The stored message is cleared so it is returned only once; null is returned when nothing
        /// arrived.
        /// </summary>
        public byte[] Receive()
        {
            Logger.Log.Info("Receiving.");
            Logger.Log.Debug("Waiting for receiving message thread to complete receiving operation.");

            this.receiveWaitHandle.WaitOne(this.configuration.Timeout);
            byte[] result;

            lock (this.synchronizationObject)
            {
                if (this.received == null)
                {
                    Logger.Log.ErrorFormat("Synchronous reading timeout has expired.");
                    return null;
                }

                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Response {0} has been read. Synchronous sending has been completed.", ByteArrayHexFormatter.Format(this.received));
                }

                // Clone gives the caller its own array, so later messages cannot alter it.
                result = (byte[])this.received.Clone();
                this.received = null;
            }

            Logger.Log.Debug("Receiving thread has completed receiving operation. Message receive wait handle has been released. Returning received bytes.");
            return result;
        }

        private BytesReceivedEventHandler receivedHandler;

        /// <summary>
        /// Lock-free add and remove: each builds a new delegate and swaps it in with
        /// CompareExchange, retrying if another thread changed the field in between, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event BytesReceivedEventHandler Received
        {
            add
            {
                BytesReceivedEventHandler receivedEventHandler;

                BytesReceivedEventHandler currentReceivedEventHandler = this.receivedHandler;

                do
                {
                    receivedEventHandler = currentReceivedEventHandler;
                    BytesReceivedEventHandler newReceivedEventHandler = (BytesReceivedEventHandler)Delegate.Combine(receivedEventHandler, value);
                    currentReceivedEventHandler = Interlocked.CompareExchange(ref this.receivedHandler, newReceivedEventHandler, receivedEventHandler);
                }
                while (currentReceivedEventHandler != receivedEventHandler);
            }

            remove
            {
                BytesReceivedEventHandler receivedEventHandler;
                BytesReceivedEventHandler currentReceivedEventHandler = this.receivedHandler;

                do
                {
                    receivedEventHandler = currentReceivedEventHandler;
                    BytesReceivedEventHandler newReceivedEventHandler = (BytesReceivedEventHandler)Delegate.Remove(receivedEventHandler, value);
                    currentReceivedEventHandler = Interlocked.CompareExchange(ref this.receivedHandler, newReceivedEventHandler, receivedEventHandler);
                }
                while (currentReceivedEventHandler != receivedEventHandler);
            }
        }

        private void OnReceived(BytesEventArguments arguments)
        {
            if (this.receivedHandler != null)
            {
                this.receivedHandler(this, arguments);
            }
        }

        /// <summary>
        /// Closing the port also ends the Mono polling thread, whose loop checks IsOpen.
        /// </summary>
        public void Disconnect()
        {
            this.port.Close();
        }
        /// <summary>
        /// Set through ReaderQR.IsQR; when true, Receive passes every byte through unfiltered.
        /// </summary>
        internal bool IsQR { get; set; }
    }
}
