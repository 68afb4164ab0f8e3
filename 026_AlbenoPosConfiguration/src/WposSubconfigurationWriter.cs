/*
 * Adds the three Wpos settings to the values dictionary as strings, and skips the section when it
 * is null.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class WposSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public WposSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            if (configuration.Wpos != null)
            {
                // IDictionary.Add throws on an existing key, so these three keys must not already
                // be in the dictionary.
                values.Add(PosConfigurationEntryType.WposHostname, this.factory.Create<string>(PosConfigurationEntryType.WposHostname).To(configuration.Wpos.Hostname));
                values.Add(PosConfigurationEntryType.WposDepartmentCode, this.factory.Create<int>(PosConfigurationEntryType.WposDepartmentCode).To(configuration.Wpos.DepartmentCode));
                // Formats through the bool converter for WposAllowCoupons, the counterpart of the
                // reader's From for this key.
                values.Add(PosConfigurationEntryType.WposAllowCoupons, this.factory.Create<bool>(PosConfigurationEntryType.WposAllowCoupons).To(configuration.Wpos.AllowCoupons));
            }
        }
    }
}
