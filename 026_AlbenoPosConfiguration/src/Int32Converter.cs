/*
 * Writes int settings as invariant-culture text and reads them with Convert.ToInt32, which gives 0
 * for null and throws on empty text.
 */
using System;
using System.Globalization;

namespace Albeno.Pos.Configuration
{
	class Int32Converter : IPosConfigurationValueConverter<int>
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
