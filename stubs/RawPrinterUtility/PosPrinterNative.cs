// Stand-in for the raw printer library Albeno.Devices.Printers.RawPrinterUtility (not in the tree, served
// by no registry): only the members the project calls. A raw document goes as it is to the printer path
// given, a file or a tty (e.g. a socat pty with the ESC/POS printer stand-in on the other end).
namespace Albeno.Devices.Printers.RawPrinterUtility
{
    using System;
    using System.IO;

    public static class PosPrinterNative
    {
        /// <summary>
        /// Writes the bytes to the printer path; a path that cannot be written raises RawPrinterException.
        /// </summary>
        public static void EpPrintRawDocument(string printerName, byte[] bytes)
        {
            try
            {
                using (FileStream stream = new FileStream(printerName, FileMode.Append, FileAccess.Write))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                throw new RawPrinterException("Cannot print to " + printerName + ": " + ex.Message, ex);
            }
        }
    }

    public class RawPrinterException : Exception
    {
        public RawPrinterException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
