using System.Windows.Forms;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The VAT button of the payment screen for a buyer exempt from VAT: the tax-free line (the
    /// VAT the buyer does not pay) goes back into the payments when the list does not hold it and
    /// the cashier confirms. The caller adds the line when Add returns true.
    /// </summary>
    internal class AddPaymentTaxValue : IAddPaymentTaxValue
    {
        private readonly decimal taxAmount;
        private readonly PaymentCollection payments;
        private readonly PushCustomText pushTaxSum;
        private readonly Payment paymentTaxValue;

        public AddPaymentTaxValue(decimal taxAmount, PaymentCollection payments, PushCustomText pushTaxSum, Payment paymentTaxValue)
        {
            this.taxAmount = taxAmount;
            this.payments = payments;
            this.pushTaxSum = pushTaxSum;
            this.paymentTaxValue = paymentTaxValue;
        }

        public bool Add(IWin32Window owner)
        {
            pushTaxSum.PushStatus = false;
            foreach (Payment payment in payments)
            {
                if (payment.Id == paymentTaxValue.Id)
                {
                    Message.Show(owner, Strings.List[2], "", string.Format("IZNOS POREZA {0}\nVEĆ SE NALAZI U INSTRUMENTIMA PLAĆANJA.",
                        taxAmount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                    pushTaxSum.PushStatus = true;
                    return false;
                }
            }

            Permit permit = new Permit(string.Format("Da li želite da ubacite iznos poreza : {0}\nu instrumente plaćanja (OSLOBOĐEN POREZA)?",
                taxAmount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)), "", true);
            permit.CustomButtonText(7, 6);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(owner);
            if (permit.Result != ThreeStateResultType.Ok)
            {
                return false;
            }
            pushTaxSum.PushStatus = true;
            return true;
        }
    }
}
