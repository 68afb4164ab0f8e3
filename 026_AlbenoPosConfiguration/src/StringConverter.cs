/*
 * Identity converter for text settings: From and To return the value unchanged, null included.
 */
namespace Albeno.Pos.Configuration
{
    class StringConverter : IPosConfigurationValueConverter<string>
    {
        public string From(string value)
        {
            return value;
        }

        public string To(string value)
        {
            return value;
        }
    }
}
