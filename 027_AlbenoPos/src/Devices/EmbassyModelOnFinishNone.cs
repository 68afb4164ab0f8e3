/*
 * A finish step that does nothing, so a caller can invoke ExecuteFinish without checking whether
 * an embassy model applies.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class EmbassyModelOnFinishNone : IEmbassyModelOnFinish
    {
        #region IEmbassyModelOnFinish Members

        public void ExecuteFinish(IWin32Window owner)
        {
        }

        #endregion
    }
}
