namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Binds one writer strategy to one fiscal device. Execute simply forwards the call.
    /// </summary>
    internal class FiscalWriterManager : IFiscalWriterManager
    {
        private IFiscalWriter fiscalWriter;
        private IFiscal fiscal;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="fiscalWriter"></param>
        /// <param name="fiscal"></param>
        internal FiscalWriterManager(IFiscalWriter fiscalWriter, IFiscal fiscal)
        {
            this.fiscalWriter = fiscalWriter;
            this.fiscal = fiscal;
        }

        /// <summary>
        /// run command on printer depend on fiscal writer type instance
        /// </summary>
        /// <returns></returns>
        public Errors Execute()
        {
            return fiscalWriter.ExecuteCommand(fiscal);
        }
    }
}
