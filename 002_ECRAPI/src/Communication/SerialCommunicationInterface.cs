using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using ECR_API.Exceptions;

namespace ECR_API.Communication
{
    /// <summary>
    /// Serial port transport; port 3 opens COM3. Received bytes are read on a thread of its own
    /// rather than on SerialPort.DataReceived, which Mono does not raise on Linux.
    /// </summary>
    public class SerialCommunicationInterface : CommunicationInterface
    {
        private readonly object writeLock = new object();
        private readonly SerialPort port;
        private volatile bool connected;

        public SerialCommunicationInterface(int port, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
        {
            this.port = new SerialPort("COM" + port, baudRate, parity, dataBits, stopBits);
            this.port.Handshake = handshake;
            this.port.ReadTimeout = 100;
        }

        protected internal override void Connect()
        {
            try
            {
                port.Open();
            }
            catch (Exception e)
            {
                throw new ECRCommunicationException("Cannot open " + port.PortName + ".", e);
            }
            connected = true;
            new Thread(Read) { IsBackground = true }.Start();
        }

        protected internal override void Disconnect()
        {
            connected = false;
            port.Close();
        }

        protected internal override void Send(byte[] data)
        {
            try
            {
                lock (writeLock)
                {
                    port.Write(data, 0, data.Length);
                }
            }
            catch (Exception e)
            {
                throw new ECRCommunicationException("Cannot write to " + port.PortName + ".", e);
            }
        }

        private void Read()
        {
            byte[] buffer = new byte[1024];
            while (connected)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (IOException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (count <= 0 || !connected)
                {
                    return;
                }
                byte[] data = new byte[count];
                Array.Copy(buffer, data, count);
                try
                {
                    RaiseDataReceived(data);
                }
                catch (Exception) when (!connected)
                {
                    // Disconnect came after the read: the master's executor is stopped and the
                    // port closed, so handling these bytes throws; they are dropped.
                    return;
                }
            }
        }
    }
}
