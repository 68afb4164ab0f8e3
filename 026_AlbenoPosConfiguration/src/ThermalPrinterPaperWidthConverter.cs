/*
 * Converts the thermal printer paper width between its stored string and the enum.
 */
namespace Albeno.Pos.Configuration
{
    internal class ThermalPrinterPaperWidthConverter : IPosConfigurationValueConverter<ThermalPrinterPaperWidth>
    {
        /// <summary>
        /// Only the exact string "57" gives Size57. Anything else, including null, empty or "58",
        /// falls back to Size80.
        /// </summary>
        public ThermalPrinterPaperWidth From(string value)
        {
            switch (value)
            {
                case "57":
                    return ThermalPrinterPaperWidth.Size57;
                default:
                    return ThermalPrinterPaperWidth.Size80;
            }
        }

        /// <summary>
        /// Mirrors From: Size57 round-trips as "57", and every other member is written as "80".
        /// </summary>
        public string To(ThermalPrinterPaperWidth value)
        {
            switch (value)
            {
                case ThermalPrinterPaperWidth.Size57:
                    return "57";
                default:
                    return "80";
            }
        }
    }
}
