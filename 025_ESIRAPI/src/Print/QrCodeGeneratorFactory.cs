/*
 * Maps the QR code type to a generator. Ncr and Epson both use QrCodeCommandNcr(true), and only
 * the Epson generator also receives the paper size. Every other type gets QrCodeBase, built with a
 * paper-size-dependent command and margin and the 58 alignment commands.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API.Print
{
    internal class QrCodeGeneratorFactory
    {
        internal IQrCodeGenerator Create(QrCodeGenerateType qrCodeType, 
             AlbenoFiscalHelperSrb.PaperSizeEnum paperSize)
        {
            Logger.Log.Info(string.Format("QrCodeGeneratorFactory.Create() qrCodeType={0}", qrCodeType));
            
            if (qrCodeType == QrCodeGenerateType.Ncr) {
                return new QrCodeNcr(new QrCodeCommandNcr(true));
            }
            if (qrCodeType == QrCodeGenerateType.Epson)
            {
                return new QrCodeEpson(new QrCodeCommandNcr(true), paperSize);
            }

			return new QrCodeBase(new QrCodeCommandBase(paperSize), new PadStringMarginFactory().Create(paperSize), new PrinterSetupCommandsAlign58());
        }
    }
}
