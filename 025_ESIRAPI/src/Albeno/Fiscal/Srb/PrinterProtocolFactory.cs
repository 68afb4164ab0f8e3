/*
 * Chooses the IPrinter from the configured ProtocolType. PrintSerialDirect gets a real serial
 * printer, while any other value, unknown ones included, falls back to PrintSerialNull, whose
 * operations report success without printing.
 */
using DLLInterface;
using Albeno.Fiscal.Hubie;
using PrinterSerial;

namespace Albeno.Fiscal.Srb
{
    public class PrinterProtocolFactory 
    {
        public IPrinter Create(IPrinterConfigurator printerConfiguration)
        {
            Logger.Log.Info(string.Format("PrinterProtocolFactory on create(): ProtocolType={0}", printerConfiguration.ProtocolType));
            if (printerConfiguration.ProtocolType == PrinterProtocolType.PrintSerialDirect)
            {
                return new PrintSerialDirect(printerConfiguration);
            }
            else
            {
                return new PrintSerialNull();
            }
        }
    }
}
