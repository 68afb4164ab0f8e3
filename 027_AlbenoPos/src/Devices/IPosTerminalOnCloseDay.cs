/*
 * Void close-day action, unlike IPosTerminal.CloseDay, which returns an AuthorizationReponse.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.UI.Forms;

    internal interface IPosTerminalOnCloseDay {

        void CloseDay();
    }
}
