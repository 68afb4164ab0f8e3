/*
 * Holds a buffer code, a threshold amount and a tag, none of which can change after construction.
 * The parameterless form gives empty strings and a zero threshold. That form is the default
 * returned by StringBufferParametersConverter and held by GetBufferParameters.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.Discounts
{
    internal class GetBufferDiscountPerformerParameter : IGetBufferDiscountPerformerParameter
    {
        private readonly string tag;

        private readonly string buffer;

        private readonly decimal threshold;

        /// <summary>
        /// The empty default: empty buffer and tag, threshold 0.
        /// </summary>
        internal GetBufferDiscountPerformerParameter()
            : this(string.Empty, 0.0M, string.Empty) { }

        internal GetBufferDiscountPerformerParameter(string buffer, decimal threshold, string tag)
        {
            this.buffer = buffer;
            this.threshold = threshold;
            this.tag = tag;
        }

        public string Buffer
        {
            get
            {
                return this.buffer;
            }
        }

        public decimal Threshold
        {
            get
            {
                return this.threshold;
            }
        }

        public string Tag
        {
            get
            {
                return this.tag;
            }
        }
    }
}
