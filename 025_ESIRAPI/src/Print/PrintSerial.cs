/*
 * Manages one serial port for a printer. The constructor records the port number and baud rate.
 * StartPrinter opens "COM" plus that number through the Serials helpers and sets its buffers, line
 * settings and timeouts, and StopPrinter closes it. The raw handle in _port is the only running
 * state, with zero meaning closed.
 */
using ESIR_API;
using ESIR_API.Print;
using System;
using System.Runtime.InteropServices;

namespace ESIR_API.Print
{
    public class PrintSerial: IPrinter
    {
        private  Serials.Port port;
       
        public PrintSerial(IPrinterConfigurator printerConfigurator)
        {
           port =new Serials.Port((uint)printerConfigurator.PortNo, (uint)printerConfigurator.BaudRate);
        }

       

        /// <summary>
        /// Zero means no open port; every path through StartPrinter that does not finish opening
        /// the port leaves it at zero, and StopPrinter resets it to zero.
        /// </summary>
        private IntPtr _port = (IntPtr)0;

        public Errors StartPrinter()
        {
            // When the port is already open, this block is skipped and the not-started error below
            // is returned, while the open handle is kept.
            if (Started == false)
            {
                // This path returns an Errors value carrying PrintMessages.OK rather than null.
                if (port == null || port.PortNumber < 1)
                    return new Errors((int)PrintMessages.OK, ErrorType.Printing); //Printer serial port is not set
                _port = Serials.CreateFile("COM" + port.PortNumber.ToString(), 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                if ((_port.ToInt32() != -1))
                {
                    Serials.SetupComm(_port, 1024, 1024);
                    Serials.DCB dcb = new Serials.DCB();
                    // The structure's length field is set from its marshalled size before the
                    // structure is passed by ref.
                    dcb.DCBlength = (uint)Marshal.SizeOf(dcb);

                    if (Serials.GetCommState(_port, ref dcb))
                    {
                        dcb.BaudRate = port.BaudRate;
                        dcb.Parity = 0;
                        dcb.ByteSize = 8;
                        dcb.StopBits = 0;
                        dcb.fBitFields &= 0xFFFFCF83;

                        // If any step from GetCommState onward fails, control falls through to
                        // CloseHandle, so a partly configured port is not left open.
                        if (Serials.SetCommState(_port, ref dcb))
                        {
                            Serials.COMMTIMEOUTS timeouts = new Serials.COMMTIMEOUTS();
                            timeouts.ReadIntervalTimeout = 100;
                            timeouts.ReadTotalTimeoutConstant = 10000;
                            timeouts.WriteTotalTimeoutMultiplier = 100;
                            timeouts.WriteTotalTimeoutConstant = 10000;
                            if (Serials.SetCommTimeouts(_port, ref timeouts))
                                return null;
                        }
                    }
                    Serials.CloseHandle(_port);
                }
                _port = (IntPtr)0;
            }
            return new Errors((int)PrintMessages.ERR_MSG_PRINTER_NOT_STARTED, ErrorType.Printing); //Stamp start error
        }

       

        private OnMessageReceivedHandler onMessageReceived;
        public event OnMessageReceivedHandler OnMessageReceived 
        {
            add
            {
                OnMessageReceivedHandler prevHandler;
                OnMessageReceivedHandler expectedHandler = onMessageReceived;
                // Lock-free update: combine the new handler with the list read last, and install
                // the result only if the field still holds that list; otherwise CompareExchange
                // returns the newer list and the loop retries with it.
                do
                {
                    prevHandler = expectedHandler;
                    var newHandler = (OnMessageReceivedHandler)Delegate.Combine(prevHandler, value);
                    expectedHandler = System.Threading.Interlocked.CompareExchange(ref onMessageReceived, newHandler, prevHandler);
                } while (expectedHandler != prevHandler);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not in
                // the list leaves the list unchanged.
                OnMessageReceivedHandler prevHandler;
                OnMessageReceivedHandler expectedHandler = onMessageReceived;
                do
                {
                    prevHandler = expectedHandler;
                    var newHandler = (OnMessageReceivedHandler)Delegate.Remove(prevHandler, value);
                    expectedHandler = System.Threading.Interlocked.CompareExchange(ref onMessageReceived, newHandler, prevHandler);
                } while (expectedHandler != prevHandler);
            }

        }


        public Errors PrintReceipt(IByteArrayBuilder builder)
        {
            return null;
        }

        public Errors PrintText(string buffer)
        {
            return null;
        }

        public void StopPrinter()
        {
            // Closing only when Started keeps a zero handle from reaching CloseHandle; zeroing the
            // handle afterwards lets StartPrinter open the port again.
            if (Started)
            {
                Serials.CloseHandle(_port);
                _port = (IntPtr)0;
            }
        }

        public bool Started
        {
            get { return _port != (IntPtr)0; }
        }

        public void ResetPrinter()
        {
        }
    }
}
