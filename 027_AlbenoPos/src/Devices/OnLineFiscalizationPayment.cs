/*
 * A single member, VatFree, with the explicit value 652; the default value 0 names nothing.
 */
namespace Albeno.Pos.Devices
{
    internal enum OnLineFiscalizationPayment
    {
        VatFree = 652,
    }
}
