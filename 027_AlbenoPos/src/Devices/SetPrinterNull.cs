/*
 * Printer setter that sends nothing and always reports success.
 */
namespace Albeno.Pos.Devices
{
    internal class SetPrinterNull : ISetPrinter
    {
        public bool SetPrinter()
        {
            return true;
        }
    }
}
