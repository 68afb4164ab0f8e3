/*
 * Holds the printer settings that ReadPrinterConfiguration fills in and that the setup factory
 * hands to the fiscal setup.
 */
namespace Albeno.Pos.Devices
{
	internal class PrinterConfigurationTags
	{
		internal int Baud
		{
			get;
			set;
		}

		internal string FiskalizationService
		{
			get;
			set;
		}

		internal int ThermalPrinterPaperWidth
		{
			get;
			set;
		}

		internal string TrainingMode
		{
			get;
			set;
		}
	}
}
