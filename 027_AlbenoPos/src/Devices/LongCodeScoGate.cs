/*
 * Builds a 20-digit exit-gate code from the sector id, the POS number and the current local time
 * down to the second.
 */
using Albeno.Pos.Hosts;
using System;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// constructor generate bar code for SCO exit gate
    /// </summary>
    internal class LongCodeScoGate : IGenerateCodeScoGate
    {
        private Host host;

        internal LongCodeScoGate(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// generate bar code
        /// 00100320140623112745
        /// </summary>
        /// <returns></returns>
        public string Generate()
        {
            var date = DateTime.Now;
            // Example: sector 1 and POS 3 give the prefix 001003, followed by the four-digit year
            // and two digits each for month, day, hour, minute and second. D3 only pads, so ids
            // over 999 make the code longer.
            return host.User.Point.Sector.Id.ToString("D3") +
                host.PosNumber.ToString("D3") +
                string.Format("{0}{1}{2}{3}{4}{5}",
                date.Year, 
                date.Month.ToString("D2"), 
                date.Day.ToString("D2"), 
                date.Hour.ToString("D2"),
                date.Minute.ToString("D2"),
                date.Second.ToString("D2"));
        }
    }
}
