/*
 * Checks whether prompt input matches any coupon pattern read from the point's
 * EnableCouponsOnPrompt static items.
 */
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using System.Text.RegularExpressions;

namespace Albeno.Pos
{
    class PromptMasterBufferValidator
    {
        private readonly IList<string> list = new List<string>();

        /// <summary>
        /// With no host, the pattern list stays empty, so IsMatchForCoupon always returns false.
        /// </summary>
        internal PromptMasterBufferValidator() { }

        internal PromptMasterBufferValidator(Host host)
        {
            var tmpValues = host.User.Point.StaticItemsStringBuilder.GetStringBuilder(StaticItemTable.EnableCouponsOnPrompt);

            foreach (string tmpValue in tmpValues)
            {
                list.Add(tmpValue);
            }
        }

        /// <summary>
        /// Each entry is a regular expression matched anywhere in the input unless the pattern
        /// anchors itself. The first match returns true. A null input throws from Regex.IsMatch
        /// once any pattern exists.
        /// </summary>
        internal bool IsMatchForCoupon(string input)
        {
            if (list.Count > 0)
            {
                foreach (string item in list)
                {
                    if (Regex.IsMatch(input, item))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
