/*
 * Translates the protocol name in the setup file to the QR code generation type and back,
 * defaulting to Base.
 */
using Albeno.Fiscal.Srb;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace ESIR_API.Configurator
{
    public class ProtocolModelConverter : IEsirConfigurationValueConverter<QrCodeGenerateType>
    {
        private const string Ncr = "Ncr";
        private const string Base = "Base";
        private const string Epson = "Epson";

        /// <summary>
        /// Matching is case-sensitive, so "epson" falls to Base; "Base" itself also lands in the
        /// default branch, and To writes "Base" for any enum value not listed.
        /// </summary>
        public QrCodeGenerateType From(string value)
        {
            switch (value)
            {
                case Ncr:
                    return QrCodeGenerateType.Ncr;
                case Epson:
                    return QrCodeGenerateType.Epson;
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
                default:
                    return Base;
            }
        }
    }
}
