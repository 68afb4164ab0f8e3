/*
 * Parses with Convert.ToInt32, so null gives 0 while "", non-digits or out-of-range text throw;
 * writes back with invariant culture.
 */
using System;
using System.Globalization;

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
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
