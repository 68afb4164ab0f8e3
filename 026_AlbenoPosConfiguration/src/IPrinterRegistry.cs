/*
 * Resolves a printer name to its PrinterType.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IPrinterRegistry
    {
        PrinterType GetPrinterType(string name);
    }
}
