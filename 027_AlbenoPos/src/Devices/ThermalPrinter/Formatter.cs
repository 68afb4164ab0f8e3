/*
 * Builds fixed-width text lines for a receipt paperWidth characters wide, split into a left column
 * of leftColumnWidth characters and a right column holding the rest. FormatFullLine,
 * FormatAmountLine, FormatLine and FormatLineIfNotEmpty end their result with a newline, and the
 * alignment helpers do not, so callers decide where lines break. Culture is null until set, and
 * String.Format with a null provider uses the current culture.
 */
using System;
using System.Globalization;
using System.Text;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class Formatter : IFormatter
    {
        #region Variables

        private readonly int leftColumnWidth;

        private readonly int paperWidth;

        private CultureInfo culture;

        #endregion

        public Formatter(
            int leftColumnWidth,
            int paperWidth)
        {
            this.leftColumnWidth = leftColumnWidth;
            this.paperWidth = paperWidth;
        }

        #region IFormatter Members

        public CultureInfo Culture
        {
            get
            {
                return culture;
            }
            set
            {
                this.culture = value;
            }
        }

        public int LeftColumnWidth
        {
            get
            {
                return leftColumnWidth;
            }
        }

        public int PaperWidth
        {
            get
            {
                return paperWidth;
            }
        }

        public string FormatFullLine(char character)
        {
            return new string(character, paperWidth) + '\n';
        }

        /// <summary>
        /// Take leftColumnWidth 20, paperWidth 32 and a culture with comma grouping and a point
        /// decimal. "Total" and 1234.5 give "Total" plus 15 spaces, then "1,234.50" padded left to
        /// 12 characters, then a newline. The description is truncated to the left column, but the
        /// amount is not, so a wider number pushes the line past paperWidth.
        /// </summary>
        public string FormatAmountLine(string description, decimal amount)
        {
            var builder = new StringBuilder();
            builder.Append(AlignLeft(Truncate(description, leftColumnWidth), leftColumnWidth));
            builder.Append(
                AlignRight(
                    String.Format(this.culture, "{0:#,##0.00}", amount),
                    this.paperWidth - this.leftColumnWidth));
            builder.Append(EmptyLines(1));
            return builder.ToString();
        }

        public string EmptyLines(int count)
        {
            return new string('\n', count);
        }


        public string FormatLineIfNotEmpty(string input)
        {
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
            return String.Format("{0}\n", text);
        }

        public string AlignCenter(string text)
        {
            // Integer division puts any odd leftover space on the right, so width 32 and a text of
            // 5 give 13 spaces before and 14 after. Text longer than paperWidth makes a negative
            // count, and new string throws.
            return new string(' ', (paperWidth - text.Length)/2) + text +
                   new string(' ', paperWidth - ((paperWidth - text.Length)/2) - text.Length);
        }

        public string AlignCenterDoubleWidth(string text)
        {
            // Centers the same way within paperWidth / 2 columns. Width 32 and a text of 6 give 5
            // spaces, the text, then 5 spaces, 16 characters in all.
            return new string(' ', ((paperWidth / 2) - text.Length) / 2) + text +
                   new string(' ', paperWidth / 2 - (((paperWidth / 2) - text.Length) / 2) - text.Length);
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
            // PadLeft only pads, so text wider than width comes back unchanged and overflows the
            // column.
            return text.PadLeft(width);
        }

        private string AlignLeft(String text, int width)
        {
            return text.PadRight(width);
        }

        public string AlignLeftLeftColumn(string text)
        {
            return AlignLeft(text, this.leftColumnWidth);
        }

        public string AlignLineLeftColumnTruncateRightColumn(string leftText, int leftWidth, string rightText, int rightWidth)
        {
            string leftTextTruncate = leftText;
            string rightTextTruncate = rightText;
            if (leftText.Length > leftWidth)
            {
                leftTextTruncate = leftText.Substring(0, leftWidth);
            }
            if (rightText.Length > rightWidth)
            {
                rightTextTruncate = rightText.Substring(0, rightWidth);
            }

            // Both parts are cut to their widths, but only the left one is padded. The result is
            // at most leftWidth + rightWidth characters, with no trailing padding.
            return leftTextTruncate.PadRight(leftWidth) + rightTextTruncate;
        }
        #endregion
    }
}
