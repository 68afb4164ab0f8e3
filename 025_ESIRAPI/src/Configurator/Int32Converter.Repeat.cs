/*
 * Converts setup text to int with Convert.ToInt32, which reads null as 0 and throws on non-numeric
 * or out-of-range text; it writes values back in invariant culture.
 */
using System;

namespace ESIR_API.Configurator
{
    public class Int32Converter : IEsirConfigurationValueConverter<int>
    {
        public int From(string value)
        {
            return Convert.ToInt32(value);
        }

        public string To(int value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
