/*
 * Validates a scanned input against the registration patterns configured on the host's point. It
 * starts from a fixed error and clears it at the first matching pattern. Validate therefore
 * returns null on a match and that error otherwise, including when no patterns are configured.
 */
using Albeno.Pos.Hosts;
using System.Text.RegularExpressions;

namespace Albeno.Pos.UI
{
    internal class RegexRegisterLoyaltyCheck
    {
        private readonly Host host;

        internal RegexRegisterLoyaltyCheck(Host host)
        {
            this.host = host;
        }

        internal Errors Validate(string input)
        {
            Errors error = new Errors("Skenirani (uneti) podatak ne odgovara strukturi Super kartice.");

            if (host.User.Point.RegexLoyaltyRegisterPrompt != null && host.User.Point.RegexLoyaltyRegisterPrompt.Count > 0)
            {
                foreach (string rgx in host.User.Point.RegexLoyaltyRegisterPrompt)
                {
                    if (Regex.IsMatch(input, rgx))
                    {
                        error = null;
                        break;
                    }
                }
            }

            return error;
        }
    }
}
