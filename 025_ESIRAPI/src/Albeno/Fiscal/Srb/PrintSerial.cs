/*
 * Opens a Win32 serial handle on the configured COM port for exclusive overlapped access. It sets
 * 8 data bits, no parity and one stop bit at the configured baud rate, then sets read and write
 * timeouts. The handle in _port is the only state: Started is true exactly while it is non-zero,
 * so StartPrinter must succeed before StopPrinter has anything to close. Any failure after the
 * handle opens closes it again and resets _port, leaving the printer not started.
 */
using System;
using DLLInterface;
using ESIR_API.Print;
using PrinterSerial;


namespace Albeno.Fiscal.Srb
{
    public class PrintSerial : IPrinter
    {
        /// <summary>
        /// Holds the configured port number and baud rate; the open handle itself lives in _port.
        /// </summary>
        private Serials.Port port;
        private IntPtr _port = IntPtr.Zero;

        public PrintSerial(IPrinterConfigurator printerConfigurator)
        {
            port = new Serials.Port((uint)printerConfigurator.PortNo, (uint)printerConfigurator.BaudRate);
        }

        public Errors StartPrinter()
        {
            if (!Started)
            {
                // Port numbers below 1 cannot form a usable COM name, so the open is not
                // attempted.
                if (port == null || port.PortNumber < 1)
                {
                    // Nema porta, no warranty we will not stop program
                    return new Errors((int)Errors.PrintErrors.ERROR_NO_PORT, ErrorType.Printing);
                }

                // Share mode 0 means no other handle may open the port while this one exists.
                _port = Serials.CreateFile("COM" + port.PortNumber, Serials.GENERIC_READ | Serials.GENERIC_WRITE, 0, IntPtr.Zero, Serials.OPEN_EXISTING, Serials.FILE_FLAG_OVERLAPPED, IntPtr.Zero);

                if (_port.ToInt32() != Serials.INVALID_HANDLE_VALUE)
                {
                    Serials.SetupComm(_port, 1024, 1024);

                    Serials.DCB dcb = new Serials.DCB();
                    // DCBlength must hold the marshalled struct size before GetCommState will fill
                    // the struct.
                    dcb.DCBlength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(dcb);
                    if (Serials.GetCommState(_port, ref dcb))
                    {
                        dcb.BaudRate = port.BaudRate;
                        dcb.Parity = Serials.NOPARITY;
                        dcb.ByteSize = 8;
                        dcb.StopBits = Serials.ONESTOPBIT;
                        dcb.fBitFields &= 0xFFFFCF83;
                        if (Serials.SetCommState(_port, ref dcb))
                        {
                            Serials.COMMTIMEOUTS time = new Serials.COMMTIMEOUTS();
                            // In Win32 terms, reads end after 100 ms of silence between bytes or
                            // 10000 ms in total. A 50-byte write may take up to 100 × 50 + 10000 =
                            // 15000 ms before it times out.
                            time.ReadIntervalTimeout = 100;
                            time.ReadTotalTimeoutConstant = 10000;
                            time.WriteTotalTimeoutMultiplier = 100;
                            time.WriteTotalTimeoutConstant = 10000;

                            if (Serials.SetCommTimeouts(_port, ref time))
                            {
                                return null; // OKI sve
                            }
                        }
                    }
                    // Reached when reading or setting the port state or the timeouts fails; the
                    // handle is released so it does not stay open while Started reports false.
                    Serials.CloseHandle(_port);
                }
                _port = IntPtr.Zero;
            }
            // Every path that does not return null ends here.
            return new Errors((int)Errors.PrintErrors.ERROR_ALREADY_STARTED, ErrorType.Printing);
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
            if (Started)
            {
                Serials.CloseHandle(_port);
                _port = IntPtr.Zero;
            }
        }

        public bool Started
        {
            get
            {
                return IntPtr.Zero != _port;
            }
        }

        public void ResetPrinter()
        {
        }

        public event OnMessageReceivedHandler OnMessageReceived;
    }
}
