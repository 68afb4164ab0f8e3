/*
 * Implements IPosTerminalManager with an empty Manager, so calling it shows nothing and changes
 * nothing.
 */
using System.Windows.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class PosTerminalManagerNone : IPosTerminalManager
    {
        /// <summary>
        /// See IPosTerminalManager
        /// </summary>
        /// <param name="owner"></param>
        public void Manager(IWin32Window owner)
        {
        }
    }
}
