/*
 * Only Size57 paper keeps the given command; any other width gets an object whose SetAline returns
 * null.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    class PrinterSetupCommandsAlign58Factory
    {
        internal IPrinterSetupCommandsAlign58 Create(ThermalPrinterPaperWidth size, byte[] command)
        {
            if (size == ThermalPrinterPaperWidth.Size57)
            {
                return new PrinterSetupCommandsAlign58(command);
            }

            return new PrinterSetupCommandsAlign58();
        }
    }
}
