/*
 * Names two internal code page numbers, one per enum member.
 */
namespace Albeno.Pos.Configuration
{
    internal enum CodePageCyrillicType
    {
        Ncr = 866,
        Base = 1251
    }
}
