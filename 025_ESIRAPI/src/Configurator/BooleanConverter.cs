/*
 * Converts configuration text to bool and back; only the exact lowercase "true" reads as true, so
 * "True", "" or null give false.
 */
namespace ESIR_API.Configurator
{
    public class BooleanConverter : IEsirConfigurationValueConverter<bool>
    {
        public bool From(string value)
        {
            return value == "true";
        }

        public string To(bool value)
        {
            return value.ToString().ToLower();
        }
    }
}
