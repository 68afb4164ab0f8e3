/*
 * Holds an optional alignment command for narrow paper. The factory keeps the supplied bytes only
 * for Size32 paper and otherwise builds an instance whose SetAline returns null. The array is
 * stored and returned as given, not copied.
 */
namespace ESIR_API.Print
{
    internal class PrinterSetupCommandsAlign58 : IPrinterSetupCommandsAlign58
    {
        private byte[] command;

        internal PrinterSetupCommandsAlign58(byte[] command) 
        {
            this.command = command;
        }

        /// <summary>
        /// Used for every size other than Size32, and by QrCodeBase and QrCodeNcr; SetAline then
        /// returns null.
        /// </summary>
        internal PrinterSetupCommandsAlign58()
        {
            command = null;
        }

        public byte[] SetAline()
        {
            return command;
        }
    }

    internal class PrinterSetupCommandsAlign58Factory
    {
        internal IPrinterSetupCommandsAlign58 Create(Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum size, byte [] command)
        {
            if(size == Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum.Size32)
                return new PrinterSetupCommandsAlign58(command);
            else return new PrinterSetupCommandsAlign58();
        }
    }
}
