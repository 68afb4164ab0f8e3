/*
 * Picks the QR generator from the configured type. Ncr and Epson both use QrCodeCommandNcr with
 * centering on. Any other value gets QrCodeBase with a command and margin that depend on paper
 * size, and no alignment command.
 */
namespace ESIR_API.Print
{
    internal class QrCodeGeneratorFactory
    {
        internal IQrCodeGenerator Create(QrCodeGenerateType qrCodeType, Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum paperSize)
        {
            Logger.Log.Info("QrCodeGeneratorFactory.Create() qrCodeType="+ qrCodeType);
            // Ncr ignores paperSize entirely, so its margin is always empty.
            if(qrCodeType == QrCodeGenerateType.Ncr) 
                return new QrCodeNcr(new QrCodeCommandNcr(true));
            else if (qrCodeType == QrCodeGenerateType.Epson) 
                return new QrCodeEpson(new QrCodeCommandNcr(true), paperSize);
            else
                return new QrCodeBase(new QrCodeCommandBase(paperSize), new PadStringMarginFactory().Create(paperSize), new PrinterSetupCommandsAlign58());
        }
    }
}
