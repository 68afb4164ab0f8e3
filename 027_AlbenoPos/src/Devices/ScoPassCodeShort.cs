/*
 * Returns a single barcode command for the generated exit code.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// helper class
    /// set the properties and methods for fp600 fiscal printer
    /// </summary>
    internal class ScoPassCodeShort : IScoPassCodeManager
    {
        private IGenerateCodeScoGate generateCode;
        private string delimiter = ",";

        internal ScoPassCodeShort(IGenerateCodeScoGate generateCode)
        {
            this.generateCode = generateCode;
        }

        public IList<FiscalWriterHelper> FiscalWriterList()
        {
            IList<FiscalWriterHelper> commands = new List<FiscalWriterHelper>();
            var str = this.generateCode.Generate();
            commands.Clear();
            // The content is "2," followed by the code, for example "2,050623112745" for a
            // 12-digit code. This class uses a comma where ScoPassCodeLong uses a semicolon.
            commands.Add(new FiscalWriterHelper(
                    new byte[] { FiscalWriterHelperCommands.BarCodeCommand }, 
                    string.Format("{0}{1}{2}", 2, this.delimiter, str)));
            return commands;
        }
    }
}
