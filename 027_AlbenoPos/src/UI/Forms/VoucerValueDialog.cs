/*
 * Decides whether a voucher may be used. The Null variant always allows it. The BriteRa variant
 * asks for confirmation through Permit.Show only when the voucher amount equals 500.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Formats;

namespace Albeno.Pos.UI.Forms
{
    internal class VoucerValueDialogNull : IVoucerValueDialog
    {
        public bool Permit(IWin32Window owner)
        {
            return true;
        }
    }

    internal class VoucerValueDialogBriteRa : IVoucerValueDialog
    {
        private readonly LoyaltyCardInfoResponceVoucher voucher;        
        
        private decimal amountToCheck = 500M;
        private string message = Strings.List[874];
        internal VoucerValueDialogBriteRa(LoyaltyCardInfoResponceVoucher voucher)
        {
            this.voucher = voucher;
        }

        public bool Permit(IWin32Window owner)
        {
            // Exact equality, so 500.00 prompts while 499.99 returns true without asking.
            if (voucher.Amount == amountToCheck)
            {
                // The amount is formatted with two decimals using Digits.LocalFull and shown as
                // the prompt's footer.
                string value = amountToCheck.ToString("N2", Formats.Digits.LocalFull);
                return Albeno.Pos.UI.Forms.Permit.Show(owner, message, value);
            }
            else
            {
                return true;
            }

        }
    }
}
