/*
 * Declares a single member, Base, fixed at 1251, so casting it yields exactly that number.
 */
namespace Albeno.Pos.Devices
{
    internal enum CodePageCyrillicType
    {
        Base = 1251
    }
}
