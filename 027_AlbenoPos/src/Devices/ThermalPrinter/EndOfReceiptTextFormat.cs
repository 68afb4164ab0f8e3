/*
 * Appends formatted lines to a shared StringCollection through an IFormatter, with addEmpty
 * choosing between two layouts. When addEmpty is true, empty lines and newline-terminated caption
 * rules are added. When it is false, EmptyLine and CaptionLineFooter add nothing, and lines of
 * PaperWidth spaces with no newline follow the headers instead.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class EndOfReceiptTextFormat : IEndOfReceiptTextFormat
    {
        #region Variables

        private readonly StringCollection builder;

        private readonly IFormatter formatter;

        private readonly bool addEmpty;

        #endregion

        #region Constructors

        internal EndOfReceiptTextFormat(StringCollection builder, IFormatter formatter, bool addEmpty)
        {
            this.builder = builder;
            this.formatter = formatter;
            this.addEmpty = addEmpty;
        }

        #endregion

        #region IEndOfReceiptTextFormat Members
        public void EmptyLine()
        {
            if (addEmpty)
            {
                this.builder.Add(this.formatter.EmptyLines(1));
            }
        }

        public void CaptionLineHeader(char c)
        {
            if (addEmpty)
            {
                this.builder.Add(this.formatter.FormatFullLine(c));
            }
            else
            {
                // Two entries are added here, so each header grows the collection by two in this
                // layout and by one in the other.
                this.builder.Add(new string(c, this.formatter.PaperWidth));
                this.builder.Add(new string(' ', this.formatter.PaperWidth));
            }
        }

        public void CaptionLineFooter(char c)
        {
            if (addEmpty)
            {
                this.builder.Add(this.formatter.FormatFullLine(c));
            }
        }

        public void CaptionTextHeader(string buffer)
        {
            this.builder.Add(this.formatter.AlignCenter(buffer));
            if(!addEmpty)
                this.builder.Add(new string(' ', this.formatter.PaperWidth));
        }

        public void TextLineOnFormats(string buffer)
        {
            if (addEmpty)
            {
                // AlignLeftLeftColumn pads to the left column width but never truncates, so longer
                // text is added whole. Both branches add the same entry.
                this.builder.Add(this.formatter.AlignLeftLeftColumn(buffer));
            }
            else
            {
                this.builder.Add(this.formatter.AlignLeftLeftColumn(buffer));
            }
        }

        #endregion
    }
}
