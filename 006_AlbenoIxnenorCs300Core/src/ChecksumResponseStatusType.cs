/*
 * Lists the three outcomes of a checksum response: invalid, valid, or checksum requested.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal enum ChecksumResponseStatusType
    {
        Invalid = 0,
        Valid = 1,
        ChecksumRequested = 2
    }
}
