/*
 * Explicit one-byte codes that are not sequential; no member has the default value 0.
 */
namespace Albeno.Pos.Devices
{
    internal enum PaymentType
    {
        Card = 0x44,
        Cash = 0x50,
        Cheque = 0x43,
        Partner = 0x56,
        Credit = 0x4e,
        PaymentB = 0x42,
        PaymentE = 0x45,
        PaymentU = 0x55
    }
}
