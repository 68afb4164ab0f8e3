/*
 * GetName returns a string derived from the given item name.
 */
namespace Albeno.Pos.Devices {
    internal interface IOnLineFiscalItem2Service{
        string GetName(string fiscaItemName);
    }
}
