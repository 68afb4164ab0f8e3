/*
 * Declares the same three modes implicitly, giving the same 0, 1, 2 numbering.
 */
namespace Albeno.Pos.UI.Forms
{
    enum TextBoxInputKeyboardType
    {
        AlphaNumericSpecial,
        AlphaNumeric,
        Numeric
    }
}
