/*
 * Holds a count together with whether one has been set. Setting Count, even to 0, makes IsMade
 * true. This tells an explicit zero apart from the initial 0.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.Discounts
{
    internal class GetCountDiscountParameters
    {
        private bool isMade;

        private decimal count;

        internal GetCountDiscountParameters()
        {
            this.isMade = false;
            this.count = 0.0M;
        }

        public bool IsMade
        {
            get
            {
                return this.isMade;
            }
        }

        public decimal Count
        {
            get
            {
                return this.count;
            }

            set
            {
                this.count = value;
                this.isMade = true;
            }
        }
    }
}
