/*
 * Explicit values from Vreme 0 to WebAddress 4; Vreme is the default.
 */
namespace Albeno.Pos.Devices
{
    internal enum LabelBullSlipType {
        Vreme = 0,
        Poverenje = 1,
        Licnu = 2,
        Vrijedi = 3,
        WebAddress = 4
    }
}
