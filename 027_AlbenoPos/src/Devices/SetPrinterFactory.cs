/*
 * Chooses the printer setter for a detected model: BirchCPQ3 and BirchA530 get SetPrinterBirch on
 * the given port and baud, and any other model gets a setter that does nothing.
 */
namespace Albeno.Pos.Devices
{
    internal class SetPrinterFactory
    {
        internal ISetPrinter Create(PrinterCheckId.EscPosPrinterModelId modelId, int port, int baud)
        {
            if (modelId == PrinterCheckId.EscPosPrinterModelId.BirchCPQ3 || modelId == PrinterCheckId.EscPosPrinterModelId.BirchA530)
                return new SetPrinterBirch(port, baud);

            return new SetPrinterNull();
        }
    }
}
