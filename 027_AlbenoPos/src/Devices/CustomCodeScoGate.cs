/*
 * Builds an exit-gate pass code from a configured set of keys, each mapped to a digit count. Keys
 * are matched case-insensitively to the receipt counter, the POS number, the sector id or parts of
 * the current local time. Each value is zero-padded and cut to its length before it is appended.
 */
using Albeno.Pos.Hosts;
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// constructor generate bar code for SCO exit gate
    /// </summary>
    internal class CustomCodeScoGate : IGenerateCodeScoGate
    {
        private Host host;
        private IDictionary<string, int> config;

        internal CustomCodeScoGate(Host host, IDictionary<string, int> config)
        {
            this.host = host;
            this.config = config;
        }

        /// <summary>
        /// generate bar code
        /// </summary>
        /// <returns></returns>
        public string Generate()
        {
            // The time is read once, so every date part comes from the same instant.
            var date = DateTime.Now;
            var passCode = string.Empty;
            // Parts are appended in the dictionary's enumeration order. Example: BK:2 followed by
            // YR:2, with POS 5 in year 2024, gives "0524".
            foreach (var key in this.config.Keys)
            {
                int length = this.config[key];
                string str = string.Empty;
                if (key.ToUpper() == "BR") // BILL NUMBER
                {
                    // Uses the receipt counter minus one, not the counter itself.
                    str = (this.host.User.Point.Receipt - 1).ToString("D" + length);
                }
                if (key.ToUpper() == "BK") // POS NUMBER
                {
                    str = this.host.PosNumber.ToString("D" + length);
                }
                if (key.ToUpper() == "OJ") // OUTLET NUMBER
                {
                    str = this.host.User.Point.Sector.Id.ToString("D" + length);
                }
                if (key.ToUpper() == "YR")
                {
                    str = date.Year.ToString("D" + length);
                }
                if (key.ToUpper() == "MO")
                {
                    str = date.Month.ToString("D" + length);
                }
                if (key.ToUpper() == "DY")
                {
                    str = date.Day.ToString("D" + length);
                }
                if (key.ToUpper() == "HO")
                {
                    str = date.Hour.ToString("D" + length);
                }
                if (key.ToUpper() == "MI")
                {
                    str = date.Minute.ToString("D" + length);
                }
                if (key.ToUpper() == "SC")
                {
                    str = date.Second.ToString("D" + length);
                }
                // The "D" format only pads, so longer values are cut to their last digits: year
                // 2024 with length 2 becomes "24". A length of 0 leaves an empty part.
                if (str.Length > length)
                {
                    str = str.Substring(str.Length - length);
                }
                // Unknown keys produce an empty string and add nothing.
                if (!string.IsNullOrEmpty(str))
                {
                    passCode += str;
                }
            }
            return passCode;
        }
    }
}
