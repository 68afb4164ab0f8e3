/*
 * Lays out text for a fixed-width receipt of PaperWidth columns, which is split into a left column
 * of LeftColumnWidth and a right column of the rest. Its methods pad, truncate and centre strings
 * and end lines with '\n'. Culture decides how amounts are formatted, and while it is null
 * string.Format uses the thread's current culture.
 */
using System.Globalization;
using System.Text;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class Formatter : IFormatter
    {
        private readonly int leftColumnWidth;
        private readonly int paperWidth;
        private CultureInfo culture;

        public Formatter(int leftColumnWidth, int paperWidth)
        {
            this.leftColumnWidth = leftColumnWidth;
            this.paperWidth = paperWidth;
        }

        public CultureInfo Culture
        {
            get { return this.culture; }
            set { this.culture = value; }
        }

        public int LeftColumnWidth
        {
            get { return leftColumnWidth; }
        }

        public int PaperWidth
        {
            get { return paperWidth; }
        }

        public string FormatFullLine(char character)
        {
            return new string(character, paperWidth) + "\n";
        }

        public string FormatAmountLine(string description, decimal amount)
        {
            var sb = new StringBuilder();

            sb.Append(this.AlignLeft(this.Truncate(description, leftColumnWidth), leftColumnWidth));
            // PadLeft never shortens, so an amount wider than the right column pushes the line
            // past PaperWidth. With a left column of 20 on 32-column paper, 1234.5 in en-US
            // becomes "1,234.50", padded on the left to 12 characters.
            sb.Append(this.AlignRight(string.Format(this.culture, "{0:#,##0.00}", amount), paperWidth - leftColumnWidth));
            sb.Append(this.EmptyLines(1));

            return sb.ToString();
        }

        public string EmptyLines(int count)
        {
            return new string('\n', count);
        }

        public string FormatLineIfNotEmpty(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            return this.FormatLine(this.AlignCenter(input));
        }

        /// <summary>
        /// Cuts without any marker, so with a width of 4, "Coffee" becomes "Coff".
        /// </summary>
        public string Truncate(string text, int width)
        {
            if (text.Length > width)
            {
                return text.Substring(0, width);
            }

            return text;
        }

        public string Truncate(string text)
        {
            return this.Truncate(text, this.paperWidth);
        }

        public string TruncateLeftColumn(string text)
        {
            return this.Truncate(text, this.leftColumnWidth);
        }

        public string FormatLine(string text)
        {
            return string.Format("{0}\n", text);
        }

        public string AlignCenter(string text)
        {
            // The left padding is (width − length) / 2, and the right padding takes the remainder:
            // on 32 columns, a 5-character text gets 13 spaces before it and 14 after. Text longer
            // than the paper makes the right count negative, so the string constructor throws
            // ArgumentOutOfRangeException.
            return new string(' ', (paperWidth - text.Length) / 2) + text + new string(' ', paperWidth - (paperWidth - text.Length) / 2 - text.Length);
        }

        public string AlignCenterDoubleWidth(string text)
        {
            // Centres within half the paper width, for double-width characters that each fill two
            // columns. On 32 columns the half is 16, so "TOTAL" gets 5 spaces before it and 6
            // after, and any title longer than 16 characters throws.
            return new string(' ', ((paperWidth / 2) - text.Length) / 2) + text + new string(' ', (paperWidth / 2) - ((paperWidth / 2) - text.Length) / 2 - text.Length);
        }

        public string AlignRightLefColumn(string text)
        {
            return this.AlignRight(text, this.leftColumnWidth);
        }

        public string AlignRightRightColumn(string text)
        {
            return this.AlignRight(text, this.paperWidth - this.leftColumnWidth);
        }

        public string AlignRight(string text, int width)
        {
            return text.PadLeft(width);
        }

        private string AlignLeft(string text, int width)
        {
            return text.PadRight(width);
        }

        public string AlignLeftLeftColumn(string text)
        {
            return this.AlignLeft(text, this.leftColumnWidth);
        }
    }
}
