using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Chooses how a slip with the shop's QR text and extra lines (IPrinterCustomText) is printed:
    /// on a serial thermal printer (e-fiscalization) as raw bytes through ESIR_API, on the NCR
    /// 7199 (Montenegro) through the fiscal device with the QR bytes as a line, and on any other
    /// device as a plain non-fiscal receipt without them.
    /// </summary>
    internal class PrintNonFiscalFacadeCreator
    {
        internal IPrintNonFiscalFacade Create(IFiscal fiscal, IPrinterConfiguration printerConfiguration, IPrinterCustomText printerCustomText, int papertWidth, IQrCodeSizeByte qrCodeSize, ILoyaltyCardValidator card)
        {
            IThermalPrinterSerialConfiguration thermalPrinterSerialConfiguration = printerConfiguration as IThermalPrinterSerialConfiguration;
            if (thermalPrinterSerialConfiguration != null)
            {
                IQrCodeGenerator qrGenerator = new QrCodeGeneratorFactory().Create(thermalPrinterSerialConfiguration.ProtocolType, thermalPrinterSerialConfiguration.PaperWidth, qrCodeSize);
                return new PrintNonFiscalFacade(printerCustomText.QrCodeText, printerCustomText.AdditionalText, qrGenerator, papertWidth);
            }

            if (fiscal is NCR7199)
            {
                IQrCodeGenerator qrGenerator = new QrCodeGeneratorFactory().Create(ProtocolType.Ncr, (ThermalPrinterPaperWidth)papertWidth, qrCodeSize);
                return new PrintNonFiscalFacadeMne(printerCustomText.QrCodeText, printerCustomText.AdditionalText, qrGenerator, fiscal);
            }

            return new PrintNonFiscal(fiscal);
        }
    }
}
