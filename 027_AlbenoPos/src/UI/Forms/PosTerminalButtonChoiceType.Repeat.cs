/*
 * Lists seven terminal button choices, from None to CheckState, numbered implicitly 0 to 6.
 */
namespace Albeno.Pos.UI.Forms {
    internal enum PosTerminalButtonChoiceType  {
        None,
		
		Sales,
		Installments,
		Gift,
		VoidLast,
		ConfirmTransaction,
		CheckState,
    }
}
