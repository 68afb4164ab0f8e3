/*
 * Builds the Wpos section from the string values dictionary. It picks a typed converter for each
 * recognised entry and assigns the converted value to the matching property.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class WposSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public WposSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Replaces any existing section first. Keys missing from the dictionary leave whatever
            // CreateWpos set, never values from an earlier read.
            configuration.Wpos = this.factory.CreateWpos();

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                // Dictionary keys are unique, so each property is set at most once and the order
                // of entries does not matter; other keys are skipped.
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.WposHostname:
                        {
                            configuration.Wpos.Hostname = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                            break;
                        }
                    case PosConfigurationEntryType.WposDepartmentCode:
                        {
                            configuration.Wpos.DepartmentCode = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                            break;
                        }
                    case PosConfigurationEntryType.WposAllowCoupons:
                        {
                            // The bool converter chosen for WposAllowCoupons parses the text; the
                            // writer uses the same converter's To.
                            configuration.Wpos.AllowCoupons = this.converterFactory.Create<bool>(entry.Key).From(entry.Value);
                            break;
                        }
                }
            }
        }
    }
}
