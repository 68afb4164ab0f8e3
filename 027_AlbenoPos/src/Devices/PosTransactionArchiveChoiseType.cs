/*
 * None is 0x00 and the default; the other members are 1 and 2.
 */
namespace Albeno.Pos.Devices
{
    internal enum PosTransactionArchiveChoiseType
    {
        None = 0x00,
        PosTransaction = 0x01,
        CloseDay = 0x02,
    }
}
