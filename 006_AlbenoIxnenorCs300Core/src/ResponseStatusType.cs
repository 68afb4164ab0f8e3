/*
 * Lists the three response outcomes: ok, not ok, or checksum requested.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal enum ResponseStatusType
    {
        Ok = 0,
        NotOk = 1,
        ChecksumRequested = 2
    }
}
