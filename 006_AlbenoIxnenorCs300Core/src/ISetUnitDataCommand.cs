/*
 * Declares a command that sets a Unit's data and returns a Response.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface ISetUnitDataCommand
    {
        Response SetUnitData(Unit unit);
    }
}
