/*
 * Fixed-width text layout for paper of PaperWidth, split at LeftColumnWidth into left and right
 * columns. It builds full rule lines, amount lines and blank lines, and truncates and aligns text,
 * formatting with a settable Culture.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    using System.Globalization;

    internal interface IFormatter {
        int LeftColumnWidth { get; }

        int PaperWidth { get; }

        CultureInfo Culture { get; set; }

        string FormatFullLine(char character);
        string FormatAmountLine(string description, decimal amount);
        string EmptyLines(int count);
        string FormatLineIfNotEmpty(string input);

        /// <summary>
        /// The overload without a width takes its width from the implementation.
        /// </summary>
        string Truncate(string text, int width);

        string Truncate(string text);

        string TruncateLeftColumn(string text);

        string FormatLine(string text);

        string AlignCenter(string text);

        string AlignCenterDoubleWidth(string text);

        string AlignRightLefColumn(string text);
        string AlignRightRightColumn(string text);
        string AlignRight(string text, int width);

        string AlignLeftLeftColumn(string text);

        string AlignLineLeftColumnTruncateRightColumn(string leftText, int leftWidth, string rightText, int rightWidth);
    }
}
