/*
 * Static copies of GenerateSlip's cut-paper and blank-line helpers, used where no GenerateSlip
 * instance exists, such as PrintSerialDirect.PrintText. PrintEmpty(n) yields n lines of seven
 * spaces and CRLF, passed through one AsciiConverter shared by all calls.
 */
using System;

namespace ESIR_API.Print
{
    /// <summary>
    /// Statitcs methods 
    /// </summary>
    internal class PrinterAction
    {
        private static IEncodingConverter converter = new AsciiConverter();
        private const string EOL = "\r\n";

        internal static string CutPaper()
        {
            string s = Convert.ToString((char) 29);
            return s + "V" + (char) 48;
        }

        internal static string PrintString(string data)
        {
            return converter.Convert(data);
        }


        internal static string PrintEmpty(int count)
        {
            string empty = string.Empty;
            for (int i = 1; i <= count ; i++)
            {
                empty += "       " + EOL;
            }
            return PrintString(empty);
        }
    }
}
