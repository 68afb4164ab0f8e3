/*
 * Print modes in which None is 0, so the default value reads as None.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum PrintViaServiceType
    {
        None = 0,
        DirectPrint = 1,
        Dialog = 2
    }
}
