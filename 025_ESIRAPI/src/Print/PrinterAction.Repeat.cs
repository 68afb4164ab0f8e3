/*
 * Small string helpers for receipt text: a paper-cut sequence, text passed through one shared
 * AsciiConverter, and blank padding lines.
 */
using System;

namespace ESIR_API.Print
{
    internal class PrinterAction
    {
        private const string EOL = "\r\n";
        static IEncodingConverter converter = new AsciiConverter();

        internal static string CutPaper()
        {
            // The cut sequence is returned as it is and does not go through the converter.
            string space = Convert.ToString((Char)29);
            return space + "V" + '0';
        }
        internal static string PrintString(string data)
        {
            return converter.Convert(data);
        }
        internal static string PrintEmpty(int count)
        {
            string buffer = string.Empty;
            // Each line is seven spaces plus CRLF, so count 6 yields six such lines. A count of
            // zero or less yields an empty string, which is still converted.
            for (int i = 1; i <= count; i++)
            {
                buffer += string.Format("       {0}",EOL);
            }
            return PrintString(buffer);
        }
    }
}
