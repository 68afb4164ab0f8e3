/*
 * Runs a finishing step, given a window owner for any dialogs it shows.
 */
using System.Windows.Forms;

using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal interface IEmbassyModelOnFinish
    {
        void ExecuteFinish(IWin32Window owner);
    }
}
