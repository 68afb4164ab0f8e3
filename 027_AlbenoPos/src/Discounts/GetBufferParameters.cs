/*
 * Holds a buffer parameter together with whether one has been set. IsMade starts false with an
 * empty default buffer. Any assignment to Buffer, even null, makes it true.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.Discounts
{
    internal class GetBufferParameters
    {
        private bool isMade;

        private IGetBufferDiscountPerformerParameter buffer;

        internal GetBufferParameters()
        {
            this.isMade = false;
            this.buffer = new GetBufferDiscountPerformerParameter();
        }

        public bool IsMade
        {
            get
            {
                return this.isMade;
            }
        }

        public IGetBufferDiscountPerformerParameter Buffer
        {
            get
            {
                return this.buffer;
            }

            // There is no way back to false once a value has been assigned.
            set
            {
                this.buffer = value;
                this.isMade = true;
            }
        }
    }
}
