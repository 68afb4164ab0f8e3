/*
 * Three keyboard input modes with explicit values 0, 1 and 2.
 */
namespace Albeno.Pos.UI.Forms {
    internal enum TextBoxInputKeyboardType {
        AlphaNumericSpecial = 0,
        AlphaNumeric = 1,
        Numeric = 2
    }
}
