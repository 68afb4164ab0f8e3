/*
 * An empty code makes PrintSerialDirect.ResetPrinter write nothing.
 */
namespace ESIR_API.Print
{
    internal class NullResetCommand : IPrinterResetCommand
    {
        public string ResetCode()
        {
            return string.Empty;
        }
    }
}
