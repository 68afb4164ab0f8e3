/*
 * Only the Epson type gets a reset command; every other type, Ncr included, gets NullResetCommand.
 */
namespace ESIR_API.Print
{
    class PrinterResetCommandFactory
    {
        internal IPrinterResetCommand Create(QrCodeGenerateType type)
        {
            if (type == QrCodeGenerateType.Epson)
            {
                return new EpsonResetCommand();
            }
            return new NullResetCommand();
        }
    }
}
