/*
 * Fills a configuration's scale section from a dictionary of typed string entries. Read first
 * installs a fresh scale object from the configuration factory, then walks every entry. Each scale
 * key has its text parsed by the converter the converter factory supplies for that key, and the
 * result is assigned to the matching property. Other keys are ignored.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class CheckoutScaleSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public CheckoutScaleSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // The scale object is replaced on every call, even when no scale keys are present, so
            // values from an earlier read are discarded.
            configuration.CheckoutScale = this.factory.CreateCheckoutScale();
            
            foreach (KeyValuePair<PosConfigurationEntryType, string> value in values)
            {
                switch (value.Key)
                {
                    case PosConfigurationEntryType.CheckoutScaleModel:
                        {
                            // The converter is looked up by entry key, so parsing is decided per
                            // key, not per target type alone.
                            IPosConfigurationValueConverter<CheckoutScaleModelType> modelConverter = this.converterFactory.Create<CheckoutScaleModelType>(value.Key);
                            configuration.CheckoutScale.Model = modelConverter.From(value.Value);
                            break;
                        }
                    case PosConfigurationEntryType.CheckoutScalePort:
                        {
                            IPosConfigurationValueConverter<int> portNumberConverter = this.converterFactory.Create<int>(value.Key);
                            configuration.CheckoutScale.Port = portNumberConverter.From(value.Value);
                            break;
                        }
                    case PosConfigurationEntryType.CheckoutScaleWeighingScale:
                        {
                            // An empty or null weighing value is skipped, and the flag keeps
                            // whatever the new object started with. Model and port, by contrast,
                            // are converted even when empty.
                            if (String.IsNullOrEmpty(value.Value) == false)
                            {
                                IPosConfigurationValueConverter<bool> weighingScaleConverter = this.converterFactory.Create<bool>(value.Key);
                                configuration.CheckoutScale.CheckoutScaleWeighingScale = weighingScaleConverter.From(value.Value);
                            }
                            break;
                        }
                }
            }
        }
    }
}
