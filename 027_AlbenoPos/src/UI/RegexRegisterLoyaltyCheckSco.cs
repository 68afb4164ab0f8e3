/*
 * Runs the pattern check only when the point's sector uses the SuperCard type. Any other type
 * returns null, which is the same value that means a valid input.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI
{
    internal class RegexRegisterLoyaltyCheckSco
    {
        internal static Errors Validate(Host host, string input)
        {
            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard)
            {
                var validator = new RegexRegisterLoyaltyCheck(host);
                return validator.Validate(input);
            }

            return null;
        }
    }
}
