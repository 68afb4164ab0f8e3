/*
 * Identity converter for text settings; null and empty strings pass through unchanged.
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
