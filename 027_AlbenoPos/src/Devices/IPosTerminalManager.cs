/*
 * Manager takes the owner window and returns nothing, like IPosTerminalArchiveManager.
 */
namespace Albeno.Pos.Devices {
    using System.Windows.Forms;

    internal interface IPosTerminalManager {
        void Manager(IWin32Window owner);
    }
}
