/*
 * Drives a receipt printer on a serial COM port. StartPrinter opens the port, writes three bytes
 * and blocks until any reply arrives or the timeout passes, and only then reports success. The
 * reply handler and the Mono read path both release the same SynchronizationManager that
 * StartPrinter waits on. Printing writes the builder's raw bytes to the port and reopens it if it
 * was closed. Errors are both returned and raised through OnMessageReceived.
 */
using System;
using System.IO.Ports;
using Albeno.Commons.Threading;

namespace ESIR_API.Print
{
    public class PrintSerialDirect : IPrinter
    {
        private Serials.Port port;
        /// <summary>
        /// Stays null until the first StartPrinter. PrintRaw returns an error while it is null, and
        /// StopPrinter closes the port but keeps it, so a later print can reopen it.
        /// </summary>
        private SerialPort serialPort = null;
        /// <summary>
        /// Shared by StartPrinter, which waits on it, and by _printer_DataReceived or the Mono
        /// read, which call Set.
        /// </summary>
        private SynchronizationManager synchronizationManager;
        private IPrinterResetCommand printerResetCommand;
        /// <summary>
        /// Reply timeout in seconds; it is multiplied by 1000 for both the Mono read timeout and
        /// the wait, so 5 gives 5000 ms.
        /// </summary>
        private int timeoutCheck = 5;
        public PrintSerialDirect(IPrinterConfigurator printerConfigurator)
        {
            Logger.Log.Info(string.Format("PrintSerialDirect parameters: portNo={0}, baudRate={1}", printerConfigurator.PortNo, printerConfigurator.BaudRate));
            // The reset command follows QrCodeType, not the protocol type; only Epson yields a
            // non-empty code.
            printerResetCommand = (new PrinterResetCommandFactory()).Create(printerConfigurator.QrCodeType);
            port = new Serials.Port((UInt32)printerConfigurator.PortNo, (UInt32)printerConfigurator.BaudRate);
            synchronizationManager = new SynchronizationManager(false);
        }

        public Errors StartPrinter()
        {
            Logger.Log.Info("StartPrinter(): Started=" + Started);

            if (!Started)
            {
                try
                {
                    // The port name is COM plus the number, so PortNo 3 gives COM3; framing is 8
                    // data bits, no parity and one stop bit.
                    serialPort = new SerialPort(string.Format("COM{0}", port.PortNumber), (int)port.BaudRate, Parity.None, 8, StopBits.One);
                    serialPort.DtrEnable = true;
                    // Raises DataReceived for every single byte, so any reply at all releases the
                    // wait below.
                    // Mono implements neither this nor DataReceived; the reply is read below instead.
                    bool mono = Type.GetType("Mono.Runtime") != null;
                    if (!mono) serialPort.ReceivedBytesThreshold = 1;
                    serialPort.DataReceived += _printer_DataReceived;

                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open();
                    }

                    char[] buffer = new char[3] {
                        '\u0010',
                        '\u0004',
                        '\u0002'
                    };
                    serialPort.Write(buffer, 0, buffer.Length);

                    if (mono)
                    {
                        serialPort.ReadTimeout = timeoutCheck * 1000;
                        // Reading one byte within the timeout counts as a reply. A timeout is
                        // swallowed here, so the Wait below decides the outcome.
                        try { serialPort.ReadByte(); synchronizationManager.Set(); } catch (TimeoutException) { }
                    }

                    // The catch below treats SynchronizationManagerTimeoutException from this wait
                    // as the printer not answering.
                    synchronizationManager.Wait(timeoutCheck * 1000);
                }
                catch (SynchronizationManagerTimeoutException ex)
                {
                    // Closing the port on a missing reply leaves Started false, so the next
                    // StartPrinter call starts over with a new SerialPort.
                    if (serialPort.IsOpen) serialPort.Close();
                    Logger.Log.Error("StartPrinter: SynchronizationManagerTimeoutException >> ", ex);
                    return (new Errors("Štampač nije dostupan.", ErrorType.Printing));
                }
                catch (SynchronizationManagerException ex)
                {
                    if (serialPort.IsOpen) serialPort.Close();
                    Logger.Log.Error("StartPrinter: SynchronizationManagerException >> ", ex);
                    return new Errors(string.Concat("SynchronizationManagerException >> ", ex.Message), ErrorType.Printing);
                }
                catch (Exception ex)
                {
                    string message = MessagesPrinter.List[14] + Environment.NewLine + ex.Message;
                    Logger.Log.Error("PrintSerialDirect.StartPrinter()", ex);
                    OnFiscalizationMessageReceived(new MessageReceivedDisplay(message, MessageReceivedDisplayType.Error));
                    return new Errors(message, ErrorType.Printing);
                }
                return null;
            }
            else return new Errors(14, ErrorType.Printing);
        }


        /// <summary>
        /// Reads and discards everything pending without checking it, so any bytes at all count as
        /// the printer being present. Set runs in finally, so the waiting StartPrinter is released
        /// even if the read throws.
        /// </summary>
        private void _printer_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int bytes = serialPort.BytesToRead;
                byte[] buffer = new byte[bytes];
                serialPort.Read(buffer, 0, bytes);
            }
            finally
            {
                synchronizationManager.Set();
            }
        }

        public Errors PrintReceipt(IByteArrayBuilder builder)
        {
            return PrintRaw(builder);
        }

        public Errors PrintText(string buffer)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();
            builder.Append(buffer);
            builder.Append(PrinterAction.PrintEmpty(6));
            builder.Append(PrinterAction.CutPaper());
            return PrintRaw(builder);
        }

        private Errors PrintRaw(IByteArrayBuilder builder)
        {
            // serialPort is null only if StartPrinter has never created one; in that case
            // Errors(0, ...) is returned.
            if (serialPort != null)
            {
                try
                {
                    byte[] buffer = builder.ToArray();
                    // Reopens a port that StopPrinter or a failed start closed, so printing does
                    // not need Started to be true.
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open();
                    }
                    serialPort.Write(buffer, 0, buffer.Length);
                    return null;
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    OnFiscalizationMessageReceived(new MessageReceivedDisplay(message, MessageReceivedDisplayType.Error));
                    return new Errors(message, ErrorType.Printing);
                }
            }
            else return new Errors(0, ErrorType.Printing);
        }

        public void StopPrinter()
        {
            if (Started)
            {
                serialPort.Close();
            }
        }

        public bool Started
        {
            get
            {
                return serialPort != null && serialPort.IsOpen;
            }
        }

        public event OnMessageReceivedHandler OnMessageReceived;
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            // Nothing is raised when there are no subscribers or the message is null.
            if (OnMessageReceived != null && messageReceivedDisplay != null)
                OnMessageReceived(this, messageReceivedDisplay);
        }

        public void ResetPrinter()
        {
            if (Started)
            {
                string code = printerResetCommand.ResetCode();
                // An empty code, as NullResetCommand returns, sends nothing; nothing is sent while
                // the port is closed either.
                if (!String.IsNullOrEmpty(code))serialPort.Write(code);
            }
        }
    }
}
