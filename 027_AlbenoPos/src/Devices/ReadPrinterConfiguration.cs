/*
 * Builds the printer settings from fixed values instead of reading them from any source: baud
 * 19200, a local service URL, paper width 57 and training mode "0".
 */
namespace Albeno.Pos.Devices
{
	internal class ReadPrinterConfiguration
	{
		private PrinterConfigurationTags printerConfigurationTags;

		internal PrinterConfigurationTags ReadConfiguration()
		{
            // Each call makes a new object, so callers never get the same instance.
            this.printerConfigurationTags = new PrinterConfigurationTags();
            this.printerConfigurationTags.Baud = 19200;
            this.printerConfigurationTags.FiskalizationService = "http://localhost:9000/";
            this.printerConfigurationTags.ThermalPrinterPaperWidth = 57;
            this.printerConfigurationTags.TrainingMode = "0";
            return this.printerConfigurationTags;
		}
	}
}
