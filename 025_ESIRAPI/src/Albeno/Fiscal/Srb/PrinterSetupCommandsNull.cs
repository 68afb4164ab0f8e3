/*
 * Returns null for density and code page, so GenerateSlip, which skips null commands, sends only
 * the alignment sequence from the injected IPrinterSetupCommandsAlign58.
 */
using ESIR_API.Print;

namespace Albeno.Fiscal.Srb
{
	/// <summary>
	/// Za QrCodeType OK, Haibao HXP A58-L III printer
	/// </summary>
	internal class PrinterSetupCommandsNull : IPrinterSetupCommands
	{
		private IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58;

		internal PrinterSetupCommandsNull(IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58)
		{
			this.printerSetupCommandsAlign58 = printerSetupCommandsAlign58;
		}
    
		public byte[] SetDens()
		{
			return null;           
		}
    
		public byte[] SetCodePageCyr()
		{
			return null;
		}

		public byte[] SetAline()
		{
			return this.printerSetupCommandsAlign58.SetAline();
		}
	}
}
