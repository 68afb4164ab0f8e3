/*
 * Chooses which fiscal writer a new FiscalWriterManager wraps, based on the requested writer type.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// factory class 
    /// </summary>
    internal class FiscalWriterManagerFactory
    {
        /// <summary>
        /// create a FiscalWriterType
        /// </summary>
        /// <param name="fiscalWriterType"></param>
        /// <param name="fiscal"></param>
        /// <returns>FiscalWriterManager</returns>
        internal IFiscalWriterManager Create(FiscalWriterType fiscalWriterType, IFiscal fiscal, Host host, IPosConfiguration configuration)
        {
            // Only the SCO exit-barcode type gets a real writer, and
            // FiscalWriterScoPassCodeFactory can still return a null writer when its checks fail.
            if (fiscalWriterType == FiscalWriterType.PrintBarCodeExitOnSco)
            {
                var fiscalWriter = new FiscalWriterScoPassCodeFactory().Create(host, configuration);
                return new FiscalWriterManager(fiscalWriter, fiscal);
            }

            // Every other type gets FiscalWriterNull, so Execute returns null.
            return new FiscalWriterManager(new FiscalWriterNull(), fiscal);
        }
    }
}
