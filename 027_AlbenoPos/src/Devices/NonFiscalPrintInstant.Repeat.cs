/*
 * Wraps an already built slip so it can be handed out through INonFiscalPrintManager.
 */
using System.Collections.Specialized;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Formats;
using Albeno.StartLife;

namespace Albeno.Pos.Devices
{
    internal class NonFiscalPrintInstant : INonFiscalPrintManager
    {
        private readonly StringCollection strings;

        internal NonFiscalPrintInstant(StringCollection strings)
        {
            this.strings = strings;
        }

        /// <summary>
        /// Returns the same stored collection, not a copy, whatever slip number is passed.
        /// </summary>
        public StringCollection PrintSlip(int brojSlipa)
        {
            return strings;
        }
    }
}
