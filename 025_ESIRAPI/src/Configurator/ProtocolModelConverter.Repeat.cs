/*
 * Maps protocol text to the QR code generation type and back, matching "Ncr" and "Epson"
 * case-sensitively.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API.Configurator
{
    public class ProtocolModelConverter : IEsirConfigurationValueConverter<QrCodeGenerateType>
    {
        private const string Ncr = "Ncr";
        private const string Base = "Base";
        private const string Epson = "Epson";

        public QrCodeGenerateType From(string value)
        {
            switch (value)
            {
                case Ncr:
                    return QrCodeGenerateType.Ncr;
                case Epson:
                    return QrCodeGenerateType.Epson;
                // Anything else, including "Base", empty text or null, reads as Base, so unknown
                // text never throws.
                default:
                    return QrCodeGenerateType.Base;
            }
        }

        public string To(QrCodeGenerateType value)
        {
            switch (value)
            {
                case QrCodeGenerateType.Ncr:
                    return Ncr;
                case QrCodeGenerateType.Epson:
                    return Epson;
                // Base and any other enum value are written as "Base".
                default:
                    return Base;
            }
        }
    }
}
