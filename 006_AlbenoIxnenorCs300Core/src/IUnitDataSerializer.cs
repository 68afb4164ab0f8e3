/*
 * Declares converting a Unit into the bytes of a request.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IUnitDataSerializer
    {
        byte[] Serialize(Unit unit);
    }
}
