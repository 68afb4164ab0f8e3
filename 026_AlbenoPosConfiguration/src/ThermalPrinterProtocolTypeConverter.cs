/*
 * Converts the thermal printer protocol between enum members and their stored names.
 */
namespace Albeno.Pos.Configuration
{
    internal class ThermalPrinterProtocolTypeConverter : IPosConfigurationValueConverter<ProtocolType>
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so "ncr", null or any unlisted text reads as Base.
        /// </summary>
        public ProtocolType From(string value)
        {
            switch (value)
            {
                case "Ncr":
                    return ProtocolType.Ncr;
                case "Epson":
                    return ProtocolType.Epson;
                case "RawNoPrintData":
                    return ProtocolType.RawNoPrintData;
                case "RawNoPrintDataQrCode":
                    return ProtocolType.RawNoPrintDataQrCode;
                default:
                    return ProtocolType.Base;
            }
        }

        /// <summary>
        /// Writes each listed member as its own name. Base and any other member become "Base",
        /// which From reads back as Base.
        /// </summary>
        public string To(ProtocolType value)
        {
            switch (value)
            {
                case ProtocolType.Ncr:
                    return "Ncr";
                case ProtocolType.Epson:
                    return "Epson";
                case ProtocolType.RawNoPrintData:
                    return "RawNoPrintData";
                case ProtocolType.RawNoPrintDataQrCode:
                    return "RawNoPrintDataQrCode";
                default:
                    return "Base";
            }
        }
    }
}
