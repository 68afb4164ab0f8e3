/*
 * Partner-days manager with no prompt. GetDialogResult returns OK without showing anything or
 * using the owner, Days is always 0, and ExecuteOnHoldBonitet only writes a debug log line.
 */
using System;
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    [Serializable]
    internal class PartnerDaysManagerNone : IPartnerDaysManager
    {
        #region IPartnerDaysManager Members

        public DialogResult GetDialogResult(IWin32Window owner)
        {
            return DialogResult.OK;
        }

        public int Days
        {
            get { return 0; }
        }

        #endregion

        public void ExecuteOnHoldBonitet(Basket basket)
        {
            Logger.Log.Debug("Executing void method ExecuteOnHoldBonitet [PartnerDaysManagerNone]");
        }
    }
}
