/*
 * Declares turning a checksum and a correction value into request bytes.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IChecksumRequestSerializer
    {
        byte[] Serialize(ushort checksum, ushort correctionValue);
    }
}
