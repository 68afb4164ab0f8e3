/*
 * Builds a 12-digit exit-gate code: two digits of the POS number, then the month, day, hour,
 * minute and second of local time, without the year.
 */
using Albeno.Pos.Hosts;
using System;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// constructor generate bar code for SCO exit gate
    /// </summary>
    internal class ShortCodeScoGate : IGenerateCodeScoGate
    {
        private Host host;

        internal ShortCodeScoGate(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// generate bar code
        /// </summary>
        /// <returns></returns>
        public string Generate()
        {
            var date = DateTime.Now;
            var posNumber = this.host.PosNumber.ToString("D2");
            // POS numbers above 99 keep only their last two digits, so 123 becomes "23".
            if (posNumber.Length > 2)
            {
                posNumber = posNumber.Substring(posNumber.Length - 2);
            }
            return posNumber + string.Format("{0}{1}{2}{3}{4}",
                date.Month.ToString("D2"), 
                date.Day.ToString("D2"), 
                date.Hour.ToString("D2"),
                date.Minute.ToString("D2"),
                date.Second.ToString("D2"));
        }
    }
}
