/*
 * Builds the Kpos section from the flat map. It always replaces configuration.Kpos with a new
 * object from the factory, then converts the department code and discount percent entries to
 * integers. Other keys are ignored, and a missing key leaves that property as the factory created
 * it.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// KposSubconfigurationReader
    /// </summary>
    class KposSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public KposSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        #region ISubconfigurationReader Members

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Because the section is created before the scan, Kpos is non-null after Read even
            // when the map has no Kpos keys. The writer then outputs both values.
            configuration.Kpos = this.factory.CreateKpos();

            foreach (KeyValuePair<PosConfigurationEntryType, string> pair in values)
            {
                switch (pair.Key)
                {
                    case PosConfigurationEntryType.KposDepartmentCode:
                        configuration.Kpos.DepartmentCode = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.KposDiscountPercent:
                        configuration.Kpos.DiscountPercent = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                }
            }
        }

        #endregion
    }
}
