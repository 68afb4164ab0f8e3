/*
 * Contract for a partner-days dialog shown over an owner window, its Days value, and
 * ExecuteOnHoldBonitet applied to a Basket.
 */
namespace Albeno.Pos.Discounts;

using System.Windows.Forms;

    internal interface IPartnerDaysManager {
        DialogResult GetDialogResult(IWin32Window owner);
        int Days { get; }
        void ExecuteOnHoldBonitet(Basket basket);
    }
