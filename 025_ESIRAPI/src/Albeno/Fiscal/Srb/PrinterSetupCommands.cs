/*
 * Supplies the setup byte sequences that GenerateSlip appends before the journal. Density and the
 * Cyrillic code page come from PrinterCommands, while the alignment sequence is delegated to the
 * injected IPrinterSetupCommandsAlign58.
 */
using ESIR_API.Print;
using Albeno.Commons.Threading;

namespace Albeno.Fiscal.Srb
{
	internal class PrinterSetupCommands : IPrinterSetupCommands
	{
		private IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58;
        
		internal PrinterSetupCommands(IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58)
		{
			this.printerSetupCommandsAlign58 = printerSetupCommandsAlign58; 
		}
        
		/// <summary>
		/// Trebalo bi da je 1 linija u naredna 3 primerka na rolni
		/// </summary>
		/// <returns></returns>
		public byte[] SetDens()
		{
			return PrinterCommands.SetDens();
		}

		public byte[] SetCodePageCyr()
		{
			return PrinterCommands.SetCodePageCyr();
		}

		public byte[] SetAline()
		{
			return this.printerSetupCommandsAlign58.SetAline();
		}
	}
}
