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
        /// Whether the printer path can be opened for writing (winspool's OpenPrinter). Nothing is held open
        /// here, so the handle given back only tells success (1) from failure (0) and needs no closing.
        /// </summary>
        public static bool OpenPrinter(string printerName, out IntPtr hPrinter, IntPtr pDefault)
        {
            hPrinter = IntPtr.Zero;
            try
            {
                using (Open(printerName))
                {
                }
            }
            catch (Exception)
            {
                return false;
            }
            hPrinter = new IntPtr(1);
            return true;
        }

        // A file is written at its end; a tty (a pty's link) cannot seek, so FileMode.Append is refused there.
        static FileStream Open(string printerName)
        {
            var stream = new FileStream(printerName, FileMode.OpenOrCreate, FileAccess.Write);
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.End);
            }
            return stream;
        }

        /// <summary>
        /// Writes the bytes to the printer path; a path that cannot be written raises RawPrinterException.
        /// </summary>
        public static void EpPrintRawDocument(string printerName, byte[] bytes)
        {
            try
            {
                using (FileStream stream = Open(printerName))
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
