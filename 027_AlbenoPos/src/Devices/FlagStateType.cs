/*
 * A three-state flag; None is 0, so an unassigned value reads as None rather than False.
 */
namespace Albeno.Pos.Devices
{
    public enum FlagStateType
    {
        None,
        True,
        False
    }
}
