namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    using System.Globalization;

    /// <summary>
    /// Lays text out in the printer's columns.
    /// </summary>
    internal interface IFormatter {
        CultureInfo Culture { get; set; }
        string AlignCenter(string text);
        string AlignCenterDoubleWidth(string text);
        string AlignLeftLeftColumn(string text);
        string AlignRightRightColumn(string text);
        string EmptyLines(int count);
        string FormatFullLine(char character);
        string FormatLine(string text);
        string FormatLineIfNotEmpty(string input);
    }
}
