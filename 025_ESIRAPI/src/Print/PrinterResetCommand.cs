/*
 * Supplies the printer reset text. EpsonResetCommand returns character 27 followed by '@', and
 * NullResetCommand returns an empty string, which PrintSerialDirect.ResetPrinter treats as nothing
 * to send.
 */
using System;

namespace ESIR_API.Print
{
    internal class EpsonResetCommand : IPrinterResetCommand
    {
        public string ResetCode()
        {
            string escape = Convert.ToString((char)27);
            return escape + "@";
        }
    }

    internal class NullResetCommand : IPrinterResetCommand
    {
        public string ResetCode() { return String.Empty; }
    }
}
