namespace Albeno.Pos.Devices
{
    /// <summary>
    /// class for FiscalWriter task
    /// </summary>
    internal class FiscalWriterScoPassCode : IFiscalWriter
    {
        private IScoPassCodeManager scoPassCodeManager;

        internal FiscalWriterScoPassCode(IScoPassCodeManager scoPassCodeManager)
        {
            this.scoPassCodeManager = scoPassCodeManager;
        }

        /// <summary>
        /// print on printer
        /// </summary>
        /// <param name="fiscal"></param>
        /// <returns></returns>
        public Errors ExecuteCommand(IFiscal fiscal)
        {
            return fiscal.PrintFiscalWriter(scoPassCodeManager.FiscalWriterList());
        }
    }
}
