/*
 * Runs printer setup. A printer whose upper-cased name equals the literal below gets the
 * ConfigurationSetupFiscalNull setup. Any other printer gets ConfigurationSetupFiscalSrb, built
 * from the tags that ReadPrinterConfiguration returns. The chosen setup's result is returned.
 */
using System;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
	internal class ConfigurationSetupFactory
	{
		internal static bool Setup(IPrinterConfiguration printer)
		{
			IConfigurationSetup configurationSetupFiscalNull = new ConfigurationSetupFiscalNull();
			if (printer.Name.ToUpper() != "TMSRB")
			{
				PrinterConfigurationTags printerConfigurationTag = (new ReadPrinterConfiguration()).ReadConfiguration();
 				configurationSetupFiscalNull = new ConfigurationSetupFiscalSrb(printerConfigurationTag, printer);
			}
			return configurationSetupFiscalNull.Setup();
		}
	}
}
