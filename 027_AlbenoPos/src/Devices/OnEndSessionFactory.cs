/*
 * Chooses the end-of-session deposit check: the on-line withdrawal logic when the fiscal device
 * uses on-line fiscalization, otherwise a check that always passes.
 */
namespace Albeno.Pos.Devices
{
    class OnEndSessionFactory
    {
        internal static ICheckDepozitFiscalizationOnLine Create(Hosts.Host host,
                                                                                               IFiscal fiscal)
        {
            if (fiscal.OnLineFiscalization)
            {
                return new OnEndSessionOnLine(host,
                                                                         fiscal);
            }

            return new InitializeBillCheckDepozitInNone();
        }
    }
}
