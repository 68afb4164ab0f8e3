using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Writer of subconfigurations related to the SPOS.
    /// </summary>
    class SposSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public SposSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // Nothing is written while the SPOS section is unset.
            if (configuration.Spos != null)
            {
                // A null hostname is passed through as null, because the string converter returns
                // its input unchanged.
                values.Add(PosConfigurationEntryType.SposHostname, this.factory.Create<string>(PosConfigurationEntryType.SposHostname).To(configuration.Spos.Hostname));
                values.Add(PosConfigurationEntryType.SposDepartmentCode, this.factory.Create<int>(PosConfigurationEntryType.SposDepartmentCode).To(configuration.Spos.DepartmentCode));
            }
        }
    }
}
