/*
 * Contract for selecting a service type, returning Errors when selection is refused.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public interface IEsirInitialize
    {
        Errors Initialize(AlbenoFiscalHelperSrb.SDCType checkStatus);
    }
}
