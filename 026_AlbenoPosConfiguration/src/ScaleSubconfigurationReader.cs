/*
 * Builds the configuration's Scale from one sub-element's attribute dictionary. It first replaces
 * Scale with fresh factory defaults, then overwrites the model, baud rate and port for the keys
 * present, converting each through the shared converter table. Any other key is ignored.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
	class ScaleSubconfigurationReader : ISubconfigurationReader
	{
		private readonly IPosConfigurationFactory factory;
		
		private readonly IPosConfigurationValueConverterFactory converterFactory;
		
		public ScaleSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
		{
			this.factory = factory;
			this.converterFactory = converterFactory;
		}
		
		
		public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
		{
			// Because Scale is replaced first, a scale element with no recognised attributes still
			// yields a scale with the default values.
			configuration.Scale = factory.CreateScale();
			
			foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
			{
				if (entry.Key == PosConfigurationEntryType.ScaleModel)
				{
					configuration.Scale.Model = converterFactory.Create<ScaleModelType>(entry.Key).From(entry.Value);
				}
				else if (entry.Key == PosConfigurationEntryType.ScaleBaudRate)
				{
					configuration.Scale.BaudRate = converterFactory.Create<int>(entry.Key).From(entry.Value);

				}
				else if (entry.Key == PosConfigurationEntryType.ScalePort)
				{
					configuration.Scale.Port = converterFactory.Create<int>(entry.Key).From(entry.Value);
				}

			}
		}

	}
}
