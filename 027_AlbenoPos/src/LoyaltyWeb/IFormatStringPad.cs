/*
 * CenterString takes a string and a width and returns a string.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    interface IFormatStringPad
    {
        string CenterString(string s, int width);
    }
}
