/*
 * Chooses a QR generator from the protocol type and logs each request. Ncr and Epson both use
 * QrCodeCommandNcr with centring on and the given size rule. Every other protocol gets the generic
 * command, a margin by paper width and null alignment, and qrCodeSize is not used for it.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class QrCodeGeneratorFactory
    {
        internal IQrCodeGenerator Create(ProtocolType qrCodeType, ThermalPrinterPaperWidth paperSize, IQrCodeSizeByte qrCodeSize)
        {
            OnLogger.OnInfoLog(string.Format(
                "Generating IQrCodeGenerator interface via QrCodeGeneratorFactory.Create method. qrCodeType = {0}", qrCodeType));
            if (qrCodeType == ProtocolType.Ncr)
            {
                return new QrCodeNcr(new QrCodeCommandNcr(true, qrCodeSize));
            }

            if (qrCodeType == ProtocolType.Epson)
            {
                return new QrCodeEpson(new QrCodeCommandNcr(true, qrCodeSize), paperSize, qrCodeType);
            }

            return new QrCodeBase(new QrCodeCommandBase(paperSize), new PadStringMarginFactory().Create(paperSize), new PrinterSetupCommandsAlign58());
        }
    }
}
