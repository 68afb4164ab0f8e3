/*
 * Picks the quantity check from a configuration number: 1 gives the confirmation dialog, 2 gives
 * the refusing message, and any other value gives the check that always passes.
 */
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    internal class QuantityControlerFactory
    {
        internal IQuantityControler Create(int getConfiguration, IWin32Window owner)
        {
            if (getConfiguration == 1)
            {
                return new QuantityControlerDialog(owner);
            }
            else if (getConfiguration == 2)
            {
                return new QuantityControlerMessage(owner);
            }

            return new QuantityControlerNull();
        }
    }
}
