/*
 * Builds the two-character string ESC followed by '@', which PrintSerialDirect.ResetPrinter writes
 * to the port.
 */
using System;

namespace ESIR_API.Print
{
    internal class EpsonResetCommand : IPrinterResetCommand
    {
        public string ResetCode()
        {
            string ESC = Convert.ToString((char)27);
            return ESC + "@";
        }
    }
}
