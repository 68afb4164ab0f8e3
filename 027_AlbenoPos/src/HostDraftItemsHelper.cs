/*
 * Applies optional whole-unit rounding to a draft item collection's total. A flag fixed at
 * construction controls the rounding, and RoundTotalOnPayment exposes that flag read-only.
 */
using System;

namespace Albeno.Pos
{
    internal class HostDraftItemsHelper : IHostDraftItemsHelper
    {
        private bool roundTotalOnPayment;

        internal HostDraftItemsHelper(bool roundTotalOnPayment)
        {
            this.roundTotalOnPayment = roundTotalOnPayment;
        }

        public void DraftItemTotalRoundTotalOnPayment(DraftItemCollection DraftItems)
        {
            if (this.roundTotalOnPayment == false)
            {
                return;
            }

            // Rounds to zero decimals with midpoints away from zero, so 12.50 becomes 13, -12.50
            // becomes -13 and 12.49 becomes 12.
            DraftItems.Total = decimal.Round(DraftItems.Total, 0, MidpointRounding.AwayFromZero);
        }

        public bool RoundTotalOnPayment
        {
            get 
            {
                return this.roundTotalOnPayment;
            }
              
        }
    }
}
