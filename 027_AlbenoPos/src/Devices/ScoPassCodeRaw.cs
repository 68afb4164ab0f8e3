/*
 * Returns one printer command whose id bytes are a fixed raw byte sequence and whose content is
 * the generated code.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// helper class
    /// set the properties and methods for fp600 fiscal printer
    /// </summary>
    internal class ScoPassCodeRaw : IScoPassCodeManager
    {
        private IGenerateCodeScoGate generateCode;

        internal ScoPassCodeRaw(IGenerateCodeScoGate generateCode)
        {
            this.generateCode = generateCode;
        }

        public IList<FiscalWriterHelper> FiscalWriterList()
        {
            IList<FiscalWriterHelper> commands = new List<FiscalWriterHelper>();
            var str = this.generateCode.Generate();
            commands.Clear();

            byte[] ids = new byte[] { 0x1D, 0x68, 0x25, 0x1D, 0x77, 0x03, 0x1D, 0x48, 0x02, 0x1b, 0x61, 0x01, 0x1D, 0x6B, 0x43 };


            // IdFirst of this helper is the first byte of that sequence, not a
            // FiscalWriterHelperCommands id.
            commands.Add(new FiscalWriterHelper(ids, str));
            return commands;
        }
    }
}
