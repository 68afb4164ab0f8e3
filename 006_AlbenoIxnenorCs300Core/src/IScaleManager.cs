/*
 * Declares four operations, setting unit data, getting scale data, sending a checksum and getting
 * status information, each returning a Response.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IScaleManager
    {
        Response SetUnitData(Unit unit);

        Response GetScaleData();

        Response SendChecksum(ushort checksum, byte leftRotation, byte rightRotation);

        Response GetStatusInformation();
    }
}
