/*
 * Converts ShutdownType to and from the stored codes "0" for Ask and "1" for Force.
 */
namespace Albeno.Pos.Configuration
{
    class ShutdownConverter : IPosConfigurationValueConverter<ShutdownType>
    {
        public ShutdownType From(string value)
        {
            // Any other text, null included, gives None.
            switch (value)
            {
                case "0":
                    return ShutdownType.Ask;
                case "1":
                    return ShutdownType.Force;
                default:
                    return ShutdownType.None;
            }
        }

        public string To(ShutdownType value)
        {
            // None and any unlisted value write an empty string, which From maps back to None.
            switch (value)
            {
                case ShutdownType.Ask:
                    return "0";
                case ShutdownType.Force:
                    return "1";
                default:
                    return string.Empty;
            }
        }
    }
}
