/*
 * Picks the ESIR wrapper, which works through the server, for a TmSrb fiscal device, and the
 * generic wrapper, which works through the device itself, for any other device.
 */
namespace Albeno.Pos.Devices
{
    using ESIR_API.Hosts;

    class FiscalsWrapperFactory
    {
        internal IFiscalsWrapper Create(IFiscal fiscal, IServer server)
        {
            if (fiscal is TmSrb)
            {
                return new FiscalsWrapperEsir(server);
            }
            else
            {
                return new FiscalsWrapperBase(fiscal);
            }
        }
    }
}
