/*
 * Text helpers for slip lines of a fixed width of papertWidth characters.
 */
namespace Albeno.Pos.ApiComponent
{
    internal class StringCollectionFormats
    {
        private int papertWidth;

        internal StringCollectionFormats(int papertWidth)
        {
            this.papertWidth = papertWidth;
        }

        internal string Center(string input)
        {
            // Left padding is half the free space, rounded down. With width 40 and a 10-character
            // input, the result is 15 spaces then the text, 25 characters, with no right padding.
            return input.PadLeft(((papertWidth - input.Length) / 2) + input.Length);
        }

        internal string Truncate(string input, int length)
        {
            if (input.Length <= length)
            {
                return input;
            }

            return input.Substring(0, length);
        }

        internal string FormatLine(string left, string right)
        {
            // Right-aligns the right text to the paper edge. With width 40 and left "Total", right
            // is padded to 35. If left is longer than papertWidth, the pad width is negative and
            // PadLeft throws.
            return string.Format("{0}{1}", left, right.PadLeft(papertWidth - left.Length));
        }
    }
}
