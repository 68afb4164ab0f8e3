/*
 * Manager takes the owner window and returns nothing.
 */
namespace Albeno.Pos.Devices {
    using System.Windows.Forms;

    internal interface IPosTerminalArchiveManager {
        void Manager(IWin32Window owner);
    }
}
