/*
 * Enumerates four measuring modes numbered 0 to 3: three pound-based and one in kilograms.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    public enum MeasuringStatusType
    {
        LbOz = 0,
        LbPercent = 1,
        LbFivePromilles = 2,
        Kg = 3
    }
}
