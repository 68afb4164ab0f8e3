/*
 * Pads text to the paper width given at construction, producing centered, filled or left-and-right
 * aligned receipt lines.
 */
using Albeno.Pos.UI;

namespace Albeno.Pos.ProfitApp
{
    internal class FormatLiner : IFormatLiner
    {
        private readonly int papertWidth;

        internal FormatLiner(int papertWidth)
        {
            this.papertWidth = papertWidth;
        }

        public string Center(string input)
        {
            // A width of 32 and "ABC" give (32 - 3) / 2 + 3 = 17, so 14 spaces precede the text.
            // Text longer than the width comes back unchanged.
            return input.PadLeft((this.papertWidth - input.Length) / 2 + input.Length);
        }

        public string FormatLine(string left)
        {
            // Throws unless left fits the width and the shared string is long enough for the cut.
            return string.Format("{0}{1}", left, Strings.List[186].Substring(0, this.papertWidth - left.Length));
        }

        public string FormatLine(string left, string right)
        {
            return string.Format("{0}{1}", left, right.PadLeft(this.papertWidth - left.Length));
        }
    }
}
