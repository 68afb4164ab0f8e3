/*
 * Prepares a Birch printer over serial. The constructor builds the port for COM{port}, and
 * SetPrinter opens it if needed. SetPrinter then writes four command sequences from
 * PrinterCommands in order: density, a Cyrillic code page for the Base protocol, a Cyrillic test
 * print and a paper cut, logging each step. An exception is logged and makes the result false.
 */
using Albeno.Pos.Configuration;

using System;
using System.IO.Ports;
using System.Threading;

namespace Albeno.Pos.Devices
{
    internal class SetPrinterBirch : ISetPrinter
    {
        /// <summary>
        /// Created once in the constructor but disposed at the end of SetPrinter, so each instance
        /// supports one SetPrinter call.
        /// </summary>
        private SerialPort _serialPort;

        internal SetPrinterBirch(int port, int baud)
        {
            String p = String.Format("COM{0}", port);
            Logger.Log.InfoFormat("SetPrinterBirch .... port >> {0}, baud >> {1}", p, baud);
            _serialPort = new SerialPort(p, baud, Parity.None, 8, StopBits.One) { DtrEnable = true };
        }

        public bool SetPrinter()
        {
            bool result = true;
            Logger.Log.InfoFormat("SetPrinterBirch .... SetPrinter");
            try
            {
                if (!_serialPort.IsOpen)
                    _serialPort.Open();
                Logger.Log.InfoFormat("SetPrinterBirch .... _serialPort.Open()");

                byte[] command = PrinterCommands.SetDens();
                _serialPort.Write(command, 0, command.Length);
                Logger.Log.InfoFormat("SetPrinterBirch .... SetDens completed!");

                command = PrinterCommands.SetCodePageCyr(ProtocolType.Base);
                _serialPort.Write(command, 0, command.Length);
                Logger.Log.InfoFormat("SetPrinterBirch .... SetCodePageCyr completed!");

                command = PrinterCommands.PrintTestCyr();
                _serialPort.Write(command, 0, command.Length);
                Logger.Log.InfoFormat("SetPrinterBirch .... PrintTestCyr completed!");

                command = PrinterCommands.CutPaper();
                _serialPort.Write(command, 0, command.Length);
                Logger.Log.InfoFormat("SetPrinterBirch .... CutPaper completed!");

            }
            catch (Exception ex)
            {
                Logger.Log.InfoFormat("SetPrinterBirch .... Exception: {0}", ex.Message);
                result = false;
            }
            finally
            {
                // Runs on success and failure alike, then pauses 250 ms, as PrinterCheckId does
                // after closing its port.
                _serialPort.Close();
                _serialPort.Dispose();
                Logger.Log.InfoFormat("SetPrinterBirch .... _serialPort.Close()");
                Thread.Sleep(250);
            }
            return result;
        }
    }
}
