/*
 * Provides the printer setup byte sequences that QR code generators hand out.
 * PrinterSetupCommandsNull returns null for density and code page, while PrinterSetupCommands
 * returns the PrinterCommands arrays. Both delegate alignment to the injected
 * IPrinterSetupCommandsAlign58, which may itself return null. PrinterCommands builds a new array
 * on every call, so a caller that changes one array does not affect later calls.
 */
namespace ESIR_API.Print
{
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

        /// <summary>
        /// Alignment still comes from the injected object, so a Null instance returns a real
        /// alignment command if it was given one.
        /// </summary>
        public byte[] SetAline()
        {
            return printerSetupCommandsAlign58.SetAline();
        }
    }

    internal class PrinterSetupCommands : IPrinterSetupCommands
    {
        private IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58;

        internal PrinterSetupCommands(IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58)
        {
            this.printerSetupCommandsAlign58 = printerSetupCommandsAlign58;
        }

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
            return printerSetupCommandsAlign58.SetAline();
        }
    }

    public class PrinterCommands
    {
        public static byte[] SetDens()
        {
            return new byte[6] { 0x1F, 0x1B, 0x1F, 0x13, 0x14, 0x03 };
        }

        public static byte[] SetCodePageCyr()
        {
            return new byte[3] { 0x1B, 0x74, 0x2E };
        }

        public static byte[] SetCodeBirchAline58()
        {
            return new byte[4] { 0x1D, 0x57, 0x68, 0x01  };
        }

        public static byte[] SetCodeEpsonAline58()
        {
            return new byte[4] { 0x1D, 0x57, 0xA4, 0x01 };
        }

        /// <summary>
        /// QrCodeCommandNcr appends this before a centered QR symbol and ResetPrintAllign after it,
        /// as a pair.
        /// </summary>
        public static byte[] SetPrintAllignCenter()
        {
            return new byte[3] { 0x1B, 0x61, 0x01 };
        }

        public static byte[] ResetPrintAllign()
        {
            return new byte[3] { 0x1B, 0x61, 0x00 };
        }
    }
}
