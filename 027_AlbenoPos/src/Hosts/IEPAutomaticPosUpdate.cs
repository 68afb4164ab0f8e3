/*
 * Runs AutomaticUpdate over an owner window and returns a bool.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Hosts;

    interface IEpAutomaticPosUpdate {
        bool AutomaticUpdate(IWin32Window owner);
    }
