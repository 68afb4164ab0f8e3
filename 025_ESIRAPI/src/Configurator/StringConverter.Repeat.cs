/*
 * Passes text through unchanged in both directions, for entries whose value is already a string.
 */
namespace ESIR_API.Configurator
{
    public class StringConverter : IEsirConfigurationValueConverter<string>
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
