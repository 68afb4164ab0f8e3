/*
 * Identifies the model of an ESC/POS printer on a serial port. CreateEscPosPrinter opens the port,
 * attaches the receive handler, writes a three-byte request and waits on the synchronization
 * manager. The handler queues incoming bytes, parses them through DataAvailable and signals the
 * waiter. Callers read PrinterModelId after the call returns. The port is closed and disposed in a
 * finally block, followed by a 250 ms pause.
 */
using Albeno.Commons.Threading;

using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;

namespace Albeno.Pos.Devices
{
    public class PrinterCheckId
    {
        public EscPosPrinterModelId PrinterModelId { get; set; }

        private SerialPort _serialPort;

        /// <summary>
        /// Filled by the DataReceived handler, which SerialPort runs on a separate thread, and
        /// drained by DataAvailable; the concurrent queue lets both threads use it.
        /// </summary>
        private ConcurrentQueue<byte> ReadBuffer = new ConcurrentQueue<byte>();        

        private SynchronizationManager synchronizationManager;

        public bool CreateEscPosPrinter(String port, int baud)
        {
            if (synchronizationManager == null)
                synchronizationManager = new SynchronizationManager(false);

            bool result = true;

            try
            {
                _serialPort = new SerialPort(port, baud, Parity.None, 8, StopBits.One) { DtrEnable = true };
                _serialPort.Open();
                _serialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

                // Reset before the request goes out. With no reply the value stays Undefined, and
                // an unrecognised reply turns it into Unknown.
                PrinterModelId = EscPosPrinterModelId.Undefined;
                GetPrinterModelId();
                synchronizationManager.Wait(2000);
            }
            catch (Exception)
            {
                // Only an exception makes the result false; the fiscal setup ignores this result
                // and checks PrinterModelId instead.
                result = false;
            }
            finally
            {
                _serialPort.Close();
                _serialPort.Dispose();
                Thread.Sleep(250);
            }

            return result;
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                byte[] buffer = new byte[_serialPort.BytesToRead];
                Int32 dataRead = _serialPort.Read(buffer, 0, buffer.Length);
                if (dataRead > 0)
                {
                    foreach (byte item in buffer)
                        ReadBuffer.Enqueue(item);

                    DataAvailable();
                }
            }
            finally
            {
                // Set runs in finally so the waiting thread is released even when reading or
                // parsing throws.
                synchronizationManager.Set();
            }
        }

        /// <summary>
        /// Consumes the queue from its head until it is empty or a status block is incomplete. A
        /// byte with bits 0, 1 and 7 clear and bit 4 set opens a four-byte status block, and any
        /// other byte is a model reply. Example: 16 opens a block, while 25 (bit 0 set) and 32 (bit
        /// 4 clear) go to SetPrinterId.
        /// </summary>
        public void DataAvailable()
        {
            while (true)
            {
                byte current;
                if (!ReadBuffer.TryPeek(out current))
                    break;

                if (current.IsBitNotSet(0) && current.IsBitNotSet(1) && current.IsBitSet(4) && current.IsBitNotSet(7))
                {
                    // The byte stays queued, and parsing resumes when the next DataReceived brings
                    // more bytes.
                    if (!HasAutomaticStatusBack())
                        break;
                }
                else
                {
                    SetPrinterId();
                }
            }
        }

        /// <summary>
        /// Takes one byte. 32, 25 and 99 name a model, and 17, 254 and 255 are ignored. Any other
        /// byte changes only Undefined into Unknown, so it never replaces a model already
        /// recognised.
        /// </summary>
        private void SetPrinterId()
        {
            byte current;
            if (!ReadBuffer.TryDequeue(out current))
                return;

            if (current == 32)
            {
                PrinterModelId = EscPosPrinterModelId.BirchCPQ3;
            }
            else if (current == 25)
            {
                PrinterModelId = EscPosPrinterModelId.Ncr7199;
            }
            else
                if (current == 99)
            {
                PrinterModelId = EscPosPrinterModelId.BirchA530;
            }
            else
            {
                switch (current)
                {
                    case 17:
                    case 254:
                        break;
                    default:
                        if(current != 255)
                        if (PrinterModelId == EscPosPrinterModelId.Undefined)
                            PrinterModelId = EscPosPrinterModelId.Unknown;
                        break;
                }
            }
        }

        /// <summary>
        /// Takes four bytes only when the whole queue length is a multiple of four. So 4 or 8
        /// queued bytes yield a block, while 5 leave everything in place and return false.
        /// </summary>
        private bool HasAutomaticStatusBack()
        {
            bool result = true;

            if (ReadBuffer.Count % 4 == 0)
            {
                byte[] bytes = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    if (!ReadBuffer.TryDequeue(out bytes[i]))
                    {
                        result = false;
                        return result;
                    }
                }

                SetPrinterStatus(bytes);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Formats the four bytes as zero-padded decimals joined by dashes, e.g. 16, 0, 0, 15 gives
        /// "16-00-00-15".
        /// </summary>
        private void SetPrinterStatus(byte[] bytes)
        {
            string receivedData = string.Empty;

            for (int i = 1; i <= bytes.Length; i++)
            {
                if (i < bytes.Length)
                    receivedData += bytes[i - 1].ToString().PadLeft(2, '0') + "-";
                else
                    receivedData += bytes[i - 1].ToString().PadLeft(2, '0');
            }
        }

        private void GetPrinterModelId()
        {
            Write(new byte[] { 0x1D, 0x49, 0x01 });
        }

        /// <summary>
        /// SerialPort.Write throws on a closed port, so this works only between Open and Close
        /// inside CreateEscPosPrinter.
        /// </summary>
        public void Write(byte[] bytes)
        {
            _serialPort.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Named models equal the reply bytes matched in SetPrinterId; Undefined (-1) lies outside
        /// the byte range and Unknown (0) is the property's default.
        /// </summary>
        public enum EscPosPrinterModelId
        {
            Undefined = -1,
            Unknown = 0,
            Ncr7199 = 25,
            BirchCPQ3 = 32,
            BirchA530 = 99
        }
    }

    public static class ByteExtensions
    {
        public static bool IsBitSet(this byte b, int offset)
        {
            return (b & (1 << offset)) != 0;
        }

        public static bool IsBitNotSet(this byte b, int offset)
        {
            return (b & (1 << offset)) == 0;
        }
    }
}
