/*
 * Writes the Kpos department code and discount percent into the flat map as text, using integer
 * converters chosen by entry key.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// KposSubconfigurationWriter
    /// </summary>
    class KposSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public KposSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        #region ISubconfigurationWriter Members

        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // A null Kpos section writes nothing. Otherwise both keys are added, and Add throws if
            // either is already present.
            if (configuration.Kpos != null)
            {
                values.Add(PosConfigurationEntryType.KposDepartmentCode, this.factory.Create<Int32>(PosConfigurationEntryType.KposDepartmentCode).To(configuration.Kpos.DepartmentCode));
                values.Add(PosConfigurationEntryType.KposDiscountPercent, this.factory.Create<Int32>(PosConfigurationEntryType.KposDiscountPercent).To(configuration.Kpos.DiscountPercent));
            }
        }

        #endregion
    }
}
