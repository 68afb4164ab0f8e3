/*
 * Confirm takes transaction parameters and returns a result; CheckState queries state with no
 * input.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.UI.Forms;

    internal interface IPosTerminalTransaction {
        PosTerminalTransactionResult Confirm(PosTerminalTransactionParameters confirmParameters);
        PosTerminalCheckStateResponse CheckState();
    }
}
