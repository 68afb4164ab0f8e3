/*
 * Declares sending a checksum with left and right rotation bytes, returning a Response.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface ISendChecksumCommand
    {
        Response SendChecksum(ushort checksum, byte leftRotation, byte rightRotation);
    }
}
