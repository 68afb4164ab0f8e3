/*
 * Turns the configuration's Scale into attribute values for PosConfigurationWriter, adding nothing
 * when Scale is null so that the scale element is left out of the file.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
	class ScaleSubconfigurationWriter : ISubconfigurationWriter
	{
		private readonly IPosConfigurationValueConverterFactory factory;

		public ScaleSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
		{
			this.factory = factory;
		}


		public void Write(IPosConfiguration configuration, System.Collections.Generic.IDictionary<PosConfigurationEntryType, string> values)
		{
			if (configuration.Scale != null)
			{
				// Add throws if the dictionary already holds one of these keys, so this method
				// needs a fresh dictionary, which PosConfigurationWriter gives to each sub-writer.
				values.Add(PosConfigurationEntryType.ScaleModel, factory.Create<ScaleModelType>(PosConfigurationEntryType.ScaleModel).To(configuration.Scale.Model));
				values.Add(PosConfigurationEntryType.ScaleBaudRate, factory.Create<int>(PosConfigurationEntryType.ScaleBaudRate).To(configuration.Scale.BaudRate));
				values.Add(PosConfigurationEntryType.ScalePort, factory.Create<int>(PosConfigurationEntryType.ScalePort).To(configuration.Scale.Port));
			}
		}
	}
}
