/*
 * Turns a configuration's scale section back into string entries, the reverse of the scale reader.
 * The model, port and weighing flag are each converted by the converter the factory returns for
 * that key, then added to the caller's dictionary.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class CheckoutScaleSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public CheckoutScaleSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // Without a scale section nothing is added, so no scale keys reach the dictionary.
            if (configuration.CheckoutScale != null)
            {
                IPosConfigurationValueConverter<CheckoutScaleModelType> modelConverter = this.factory.Create<CheckoutScaleModelType>(PosConfigurationEntryType.CheckoutScaleModel);
                // Add throws ArgumentException if the key is already present, so the dictionary
                // passed in must not already hold scale entries.
                values.Add(PosConfigurationEntryType.CheckoutScaleModel, modelConverter.To(configuration.CheckoutScale.Model));

                IPosConfigurationValueConverter<int> portConverter = this.factory.Create<int>(PosConfigurationEntryType.CheckoutScalePort);
                values.Add(PosConfigurationEntryType.CheckoutScalePort, portConverter.To(configuration.CheckoutScale.Port));

                IPosConfigurationValueConverter<bool> weighingScaleConverter = this.factory.Create<bool>(PosConfigurationEntryType.CheckoutScaleWeighingScale);
                values.Add(PosConfigurationEntryType.CheckoutScaleWeighingScale, weighingScaleConverter.To(configuration.CheckoutScale.CheckoutScaleWeighingScale));
            }
        }
    }
}
