/*
 * Void line writers for empty lines, header and footer rules from a char, and caption and text
 * lines.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {

    internal interface IEndOfReceiptTextFormat{
        void EmptyLine();
        void CaptionLineHeader(char c);
        void CaptionLineFooter(char c);

        void CaptionTextHeader(string buffer);
        void TextLineOnFormats(string buffer);
    }
}
