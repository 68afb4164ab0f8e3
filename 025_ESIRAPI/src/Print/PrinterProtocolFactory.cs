namespace ESIR_API.Print
{
    public class PrinterProtocolFactory
    {
        public IPrinter Create(IPrinterConfigurator printerConfiguration) 
        {
            Logger.Log.Info("PrinterProtocolFactory on create(): ProtocolType=" + printerConfiguration.ProtocolType);
            // Any value other than PrintSerialDirect falls back to the no-op printer.
            if (printerConfiguration.ProtocolType == PrinterProtocolType.PrintSerialDirect)
                return new PrintSerialDirect(printerConfiguration);
            else return new PrintSerialNull();
        }
    }
}
