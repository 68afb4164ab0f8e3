/*
 * Supplies a FiscalWriterHelper list, the type that IFiscal.PrintFiscalWriter accepts.
 */
namespace Albeno.Pos.Devices {
    using System.Collections.Generic;

    internal interface IScoPassCodeManager {
        IList<FiscalWriterHelper> FiscalWriterList();
    }
}
