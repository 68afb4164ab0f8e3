/*
 * Produces two fiscal printer commands for an exit code: a barcode command, then a text line that
 * repeats the code.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// helper class
    /// set the properties and methods for fp600 fiscal printer
    /// </summary>
    internal class ScoPassCodeLong : IScoPassCodeManager
    {
        private IGenerateCodeScoGate generateCode;
        private ThermalPrinter.Formatter formatter;
        private string delimiter = ";";

        internal ScoPassCodeLong(IGenerateCodeScoGate generateCode)
        {
            this.generateCode = generateCode;
            this.formatter = new ThermalPrinter.Formatter(20, 42);
        }

        public IList<FiscalWriterHelper> FiscalWriterList()
        {
            IList<FiscalWriterHelper> commands = new List<FiscalWriterHelper>();
            // The code is generated once, so the barcode and the text show the same value.
            var str = this.generateCode.Generate();
            commands.Clear();
            // The barcode content is "3;" followed by the code.
            commands.Add(new FiscalWriterHelper(
                    new byte[] { FiscalWriterHelperCommands.BarCodeCommand }, 
                    string.Format("{0}{1}{2}", 3, this.delimiter, str)));
            commands.Add(new FiscalWriterHelper(
                    new byte[] { FiscalWriterHelperCommands.TextCommand }, 
                    this.formatter.AlignRightRightColumn(this.Prefix(str) + str)));
            return commands;
        }

        /// <summary>
        /// prepare prefix to align bar code center
        /// reduce last two columns
        /// </summary>
        /// <param name="passcode"></param>
        /// <returns>string</returns>
        private string Prefix(string passcode)
        {
            // Pads to 28 characters: a 20-digit code gets 8 leading spaces, and a code of 28
            // characters or more gets none.
            var align = 28 - passcode.Length;
            if (align > 0)
            {
                return new string(' ', align);
            }
            return string.Empty;
        }
    }
}
