/*
 * From is case-sensitive, so only exactly "true" yields true, while "True", empty or null yield
 * false. To writes lower-case "true" or "false", which read back unchanged.
 */
using System;

namespace Albeno.Pos.Configuration
{
    internal class BooleanConverter : IPosConfigurationValueConverter<Boolean>
    {
        public Boolean From(String value)
        {
            return (value == "true");
        }

        public String To(Boolean value)
        {
            return value.ToString().ToLower();
        }
    }
}
