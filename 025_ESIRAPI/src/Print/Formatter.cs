/*
 * Lays out fixed-width receipt text. paperWidth is the line width in characters, and
 * leftColumnWidth splits it into a left column and a right column of paperWidth - leftColumnWidth.
 * The helpers pad, truncate or center strings within those widths, and FormatAmountLine combines
 * them into one description-and-amount line. Culture affects only the amount format.
 */
using System;
using System.Globalization;
using System.Text;

namespace ESIR_API.Print
{
    internal class Formatter : IFormatter
    {
        private readonly int leftColumnWidth;
        
        private readonly int paperWidth;

        /// <summary>
        /// Null until set; String.Format with a null provider uses the current culture.
        /// </summary>
        private CultureInfo culture;

        public Formatter(int leftColumnWidth, int paperWidth)
        {
            this.leftColumnWidth = leftColumnWidth;
            this.paperWidth = paperWidth;
        }
        
        public CultureInfo Culture {
            get { return culture; }
            set { culture = value; }
        }
        public int LeftColumnWidth {
            get { return leftColumnWidth; }
        }
        public int PaperWidth {
            get { return paperWidth; }
        }
        
        public string FormatFullLine(char character)
        {
            return new String(character, paperWidth) + "\n";
        }

        /// <summary>
        /// With widths 20 and 32, "Total" is padded to 20 characters. In a culture with comma
        /// grouping and a point decimal, 1234.5 becomes "1,234.50", right-aligned in 12, so the
        /// line is 32 characters plus a newline. An amount wider than the right column is not cut,
        /// so the line grows.
        /// </summary>
        public string FormatAmountLine(string description, decimal amount)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(AlignLeft(Truncate(description, leftColumnWidth), leftColumnWidth));
            builder.Append(AlignRight(String.Format(culture, "{0:#,##0.00}", amount), paperWidth - leftColumnWidth));
            builder.Append(EmptyLines(1));
            return builder.ToString();
        }

        public String EmptyLines(int count)
        {
            return new String('\n', count);
        }

        /// <summary>
        /// Null or empty input yields no line at all, not a blank one.
        /// </summary>
        public String FormatLineIfNotEmpty(string input)
        {
            if (String.IsNullOrEmpty(input))
            {
                return String.Empty;
            }
            return FormatLine(AlignCenter(input));
        }

        public String Truncate(string text, int width)
        {
            // Null text throws here; a negative width makes Substring throw.
            if (text.Length > width)
            {
                return text.Substring(0, width);
            } 
            else
            {
                return text;
            }
        }
        
        public String Truncate(string text)
        {
            return Truncate(text, paperWidth);
        }
        
        public String TruncateLeftColumn(string text)
        {
            return Truncate(text, leftColumnWidth);
        }

        public String FormatLine(string text)
        {
            return String.Format("{0}\n", text);
        }

        /// <summary>
        /// The spare space is split with the odd space on the right: paperWidth 32 and "ABC" give
        /// 14 spaces, the text, then 15. Text longer than paperWidth makes the count negative, and
        /// the String constructor throws.
        /// </summary>
        public String AlignCenter(string text)
        {
            return new String(' ', (paperWidth - text.Length) / 2) + text
                + new String(' ', paperWidth - (paperWidth - text.Length) / 2 - text.Length);
        }
        
        /// <summary>
        /// Centers the same way within half the paper width.
        /// </summary>
        public String AlignCenterDoubleWidth(string text)
        {
            return new String(' ', (paperWidth / 2 - text.Length) / 2) + text
                + new String(' ', paperWidth/2 - (paperWidth/2 - text.Length) / 2 - text.Length);
        }

        public String AlignRightLefColumn(string text)
        {
            return AlignRight(text, leftColumnWidth);
        }

        public String AlignRightRightColumn(string text)
        {
            return AlignRight(text, (paperWidth - leftColumnWidth));
        }

        /// <summary>
        /// PadLeft never shortens, so text longer than width comes back unchanged.
        /// </summary>
        public String AlignRight(string text, int width)
        {
            return text.PadLeft(width);
        }

        private String AlignLeft(string text, int width)
        {
            return text.PadRight(width);
        }

        public String AlignLeftLeftColumn(string text)
        {
            return AlignLeft(text, leftColumnWidth);
        }
        

        /// <summary>
        /// Left text is cut or padded to exactly leftWidth; right text is only cut, never padded.
        /// </summary>
        public string AlignLineLeftColumnTruncateRightColumn(string leftText, int leftWidth, string rightText, int rightWidth)
        {
            string leftFormated = leftText;
            string rightFormated = rightText;

            if (leftText.Length > leftWidth)
            {
                leftFormated = leftText.Substring(0, leftWidth);
            }

            if (rightText.Length > rightWidth)
            {
                rightFormated = rightText.Substring(0, rightWidth);
            }

            return leftFormated.PadRight(leftWidth) + rightFormated;
        }
    }
}
