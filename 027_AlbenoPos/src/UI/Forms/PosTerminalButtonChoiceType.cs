/*
 * Declares the same seven button choices with explicit values 0 to 6, matching the implicit
 * numbering above.
 */
namespace Albeno.Pos.UI.Forms
{
    internal enum PosTerminalButtonChoiceType
    { 
        None = 0,
        Sales = 1,
        Installments = 2,
        Gift = 3,
        VoidLast = 4,
        ConfirmTransaction = 5,
        CheckState = 6
    }
}
