/*
 * Only QrCodeGenerateType.Epson gets a non-empty reset command; every other value, Ncr included,
 * gets NullResetCommand.
 */
namespace ESIR_API.Print
{
    internal class PrinterResetCommandFactory
    {
        internal IPrinterResetCommand Create(QrCodeGenerateType type)
        {
            if (type == QrCodeGenerateType.Epson) return new EpsonResetCommand();
            else return new NullResetCommand();
        }
    }
}
