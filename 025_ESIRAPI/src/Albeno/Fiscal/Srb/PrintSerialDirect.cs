/*
 * Drives a receipt printer through System.IO.Ports.SerialPort. StartPrinter opens the port, sends
 * a three-byte probe and blocks on the SynchronizationManager until the DataReceived handler
 * signals that a reply arrived, or until timeoutCheck seconds pass. PrintReceipt and PrintText
 * then send their bytes through PrintRaw, and ResetPrinter sends the reset string chosen by
 * QrCodeType. Failures are reported both as Errors values and through OnMessageReceived, and a
 * null Errors return means success.
 */
using System;
using System.IO.Ports;
using DLLInterface;
using ESIR_API.Print;
using PrinterSerial;
using Albeno.Commons.Threading;

namespace Albeno.Fiscal.Srb
{
    public class PrintSerialDirect : IPrinter
    {
        private SerialPort serialPort;
        private Serials.Port port;
        /// <summary>
        /// Shared between StartPrinter, which waits on it, and the DataReceived handler, which sets
        /// it from the port's event thread.
        /// </summary>
        private SynchronizationManager synchronizationManager;
        private IPrinterResetCommand printerResetCommand;
        /// <summary>
        /// Seconds to wait for the probe reply; 5 becomes 5000 ms in StartPrinter.
        /// </summary>
        private int timeoutCheck = 5;

        public PrintSerialDirect(IPrinterConfigurator printerConfigurator)
        {
            Logger.Log.Info(string.Format("PrintSerialDirect parameters: portNo={0}, baudRate={1}", printerConfigurator.PortNo, printerConfigurator.BaudRate));
            printerResetCommand = (new PrinterResetCommandFactory()).Create(printerConfigurator.QrCodeType);
            port = new Serials.Port((uint)printerConfigurator.PortNo, (uint)printerConfigurator.BaudRate);
            synchronizationManager = new SynchronizationManager(false);
        }

        public Errors StartPrinter()
        {
            Logger.Log.Info(String.Format("StartPrinter(): Started={0}", Started));
            if (!Started)
            {
                try
                {
                    // A new SerialPort is created on every start, so the DataReceived subscription
                    // below belongs only to this instance.
                    serialPort = new SerialPort(string.Format("COM{0}", port.PortNumber), (int)port.BaudRate, Parity.None, 8, StopBits.One);
                    serialPort.DtrEnable = true;
                    // A threshold of 1 raises DataReceived as soon as a single byte arrives, so
                    // any reply ends the wait.
                    serialPort.ReceivedBytesThreshold = 1;
                    serialPort.DataReceived += _printer_DataReceived;
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open();
                    }
                    byte[] message = { 16, 4, 2 };
                    serialPort.Write(message,0, message.Length);
                    // Returns normally only if the handler signals in time; a timeout surfaces as
                    // SynchronizationManagerTimeoutException and becomes the printer-unavailable
                    // error below.
                    synchronizationManager.Wait(timeoutCheck * 1000);
                    return null;
                }
                catch (SynchronizationManagerTimeoutException e)
                {
                    // Closing here makes Started false again, so a later StartPrinter can retry.
                    if (serialPort.IsOpen)
                    {
                        serialPort.Close();
                    }
                    Logger.Log.Error("StartPrinter: SynchronizationManagerTimeoutException >> ", e);
                    return new Errors("Štampač nije dostupan.", ErrorType.Printing);
                }
                catch (SynchronizationManagerException e)
                {
                    if (serialPort.IsOpen)
                    {
                        serialPort.Close();
                    }
                    Logger.Log.Error("StartPrinter: SynchronizationManagerException >> ", e);
                    return new Errors("SynchronizationManagerException >> " + e.Message, ErrorType.Printing);
                }
                catch (Exception e)
                {
                    // The common error text from MessagesPrinter is joined with the exception
                    // message, shown to subscribers and returned.
                    string message = MessagesPrinter.List[(int) Errors.PrintErrors.ERROR_COMMON] + Environment.NewLine + e.Message;
                    Logger.Log.Error("PrintSerialDirect.StartPrinter()", e);
                    OnFiscalizationMessageReceived(new MessageReceivedDisplay(message, MessageReceivedDisplayType.Error));
                    return new Errors(message, ErrorType.Printing);
                }
            }
            else
            {
                return new Errors((int)Errors.PrintErrors.ERROR_ALREADY_STARTED, ErrorType.Printing);
            }
        }

        private void _printer_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The reply is read only to drain the input buffer; its content is not checked, so
                // any byte counts as the printer answering.
                int bytes = serialPort.BytesToRead;
                byte[] response = new Byte[bytes];
                serialPort.Read(response, 0, bytes);
            }
            finally
            {
                // In finally so the waiting StartPrinter is released even if reading throws.
                synchronizationManager.Set();
            }
        }




        public Errors PrintReceipt(IByteArrayBuilder builder)
        {
            return PrintRaw(builder);
        }

        public Errors PrintText(string buffer)
        {
            // Uses the default ASCII encoding and does not pass the text through AsciiConverter,
            // so characters outside ASCII become '?' under Encoding.ASCII.
            IByteArrayBuilder builder = new ByteArrayBuilder();
            builder.Append(buffer);
            //
            // Dodavanje 6 enter, da ne bi sisao rolni
            //
            builder.Append(PrinterAction.PrintEmpty(6));
            builder.Append(PrinterAction.CutPaper());
            

            return PrintRaw(builder);
        }

        private Errors PrintRaw(IByteArrayBuilder builder)
        {
            
            // Needs a SerialPort made by an earlier StartPrinter; a port closed by StopPrinter or
            // by a timed-out probe is reopened below.
            if (serialPort == null)
            {
                return new Errors((int)Errors.PrintErrors.ERROR_NOT_STARTED, ErrorType.Printing);
            }
            try
            {
                var bytes = builder.ToArray();

                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                }

                serialPort.Write(bytes,0,bytes.Length);

                return null;
            }
            catch (Exception e)
            {
                // Any failure, such as an open or write error, is shown to subscribers and
                // returned with the exception text.
                string message = e.Message;
                OnFiscalizationMessageReceived(new MessageReceivedDisplay(message, MessageReceivedDisplayType.Error));
                return new Errors(message, ErrorType.Printing);
            }
        }

        public void StopPrinter()
        {
            if (Started)
            {
                // serialPort is kept, so Started turns false but PrintRaw can still reopen it.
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
            // Skips raising when nobody subscribed or there is no message.
            if (OnMessageReceived != null && messageReceivedDisplay != null)
            {
                OnMessageReceived(this, messageReceivedDisplay);
            }
        }




        public void ResetPrinter()
        {
            if (Started)
            {
                // EpsonResetCommand returns ESC @ and NullResetCommand returns an empty string, so
                // nothing is written for non-Epson types.
                string data = printerResetCommand.ResetCode();
                if (!String.IsNullOrEmpty(data))
                {
                    // The string overload encodes with the SerialPort's own Encoding property, not
                    // through a ByteArrayBuilder.
                    serialPort.Write(data);    
                }
            }
        }
    }
}
