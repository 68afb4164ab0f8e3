namespace ESIR_API.Print
{
    public class PrinterProtocolFactory
    {
        public IPrinter Create(IPrinterConfigurator printerConfiguration) 
        {
            Logger.Log.Info("PrinterProtocolFactory on create(): ProtocolType=" + printerConfiguration.ProtocolType);
            // PrintSerialDirect and Generic (the till's serial thermal printer) print on the port;
            // any other value falls back to the no-op printer.
            if (printerConfiguration.ProtocolType == PrinterProtocolType.PrintSerialDirect || printerConfiguration.ProtocolType == PrinterProtocolType.Generic)
                return new PrintSerialDirect(printerConfiguration);
            else return new PrintSerialNull();
        }
    }
}
