/*
 * Lays out receipt text in fixed character columns. paperWidth is the full line width, and
 * leftColumnWidth splits a line into a left part and a right part of paperWidth minus
 * leftColumnWidth. Padding uses PadLeft and PadRight, which never shorten text, so only the
 * Truncate methods and AlignLineLeftColumnTruncateRightColumn cut text to fit. Amounts are
 * formatted with Culture, and when Culture is null String.Format uses the current culture.
 */
using System;
using System.Globalization;
using System.Text;

namespace ESIR_API.Print
{
    /// <summary>
    /// Handles formatting and padding sections of a receipt line.
    /// </summary>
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
            get { return culture; }
            set { culture = value; }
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
            // E.g. '-' with paperWidth 40 gives 40 dashes followed by a newline.
            return new String(character, paperWidth) + '\n';
        }

        public string FormatAmountLine(string description, decimal amount)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(AlignLeft(Truncate(description, leftColumnWidth), leftColumnWidth));
            // Amounts get group separators and two decimals, e.g. 1234.5 becomes "1,234.50" under
            // an English culture, right-aligned in the remaining width; a wider amount is not cut,
            // so the line grows past paperWidth.
            builder.Append(AlignRight(String.Format(culture, "{0:#,##0.00}", amount), paperWidth - leftColumnWidth));
            builder.Append(EmptyLines(1));
            return builder.ToString();
        }

        public string EmptyLines(int count)
        {
            return new String('\n', count);
        }

        public string FormatLineIfNotEmpty(string input)
        {
            // Null or empty input yields no line at all, not even the newline.
            if (String.IsNullOrEmpty(input))
            {
                return String.Empty;
            }
            return FormatLine(AlignCenter(input));
        }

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
            return Truncate(text, paperWidth);
        }

        public string TruncateLeftColumn(string text)
        {
            return Truncate(text, leftColumnWidth);
        }

        public string FormatLine(string text)
        {
            return string.Format("{0}\n", text);
        }

        public string AlignCenter(string text)
        {
            // The left pad is (paperWidth - length) / 2 and the right pad takes the rest, e.g.
            // width 40 and 11 characters give 14 and 15 spaces; text longer than paperWidth makes
            // one pad count negative, and new String throws.
            return new String(' ', (paperWidth - text.Length) / 2) + text + new String(' ', paperWidth - (paperWidth - text.Length) / 2 - text.Length);
        }

        public string AlignCenterDoubleWidth(string text)
        {
            // Same split over half the paper, e.g. width 42 and 5 characters give 21 columns with
            // 8 spaces on each side.
            return new String(' ', (paperWidth/2 - text.Length)/2) + text + new String(' ', paperWidth/2 - (paperWidth/2 - text.Length)/2 - text.Length);
        }

        public string AlignRightLefColumn(string text)
        {
            return AlignRight(text, leftColumnWidth);
        }

        public string AlignRightRightColumn(string text)
        {
            return AlignRight(text, paperWidth - leftColumnWidth);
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
            return AlignLeft(text, leftColumnWidth);
        }

        /// <summary>
        /// Uses the widths passed in rather than the fields; the left text is cut and padded to
        /// leftWidth and the right text is only cut, e.g. "ABCDEFGHIJ", 8, "123456", 4 gives
        /// "ABCDEFGH1234".
        /// </summary>
        public string AlignLineLeftColumnTruncateRightColumn(string leftText, int leftWidth, string rightText, int rightWidth)
        {
            var leftResult = leftText;
            var rightResult = rightText;
            if (leftText.Length > leftWidth)
            {
                leftResult = leftText.Substring(0, leftWidth);
            }
            if (rightText.Length > rightWidth)
            {
                rightResult = rightText.Substring(0, rightWidth);
            }
            return leftResult.PadRight(leftWidth) + rightResult;
        }
    }
}
