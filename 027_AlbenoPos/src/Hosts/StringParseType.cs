/*
 * Parse kinds in which IsString is 0, so the default value reads as IsString.
 */
namespace Albeno.Pos.Hosts
{
    enum StringParseType
    {
        IsString = 0,
        IsInt = 1,
    }
}
