/*
 * Explicit values 2 and 4; neither is 0, so the default value names nothing.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    public enum RoundDecimals {
        Default = 2,
        OnLineFiscalization = 4
    }
}
