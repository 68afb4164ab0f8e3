/*
 * Declares a payment dialog that starts from a Payment, handles shortcut keys, is shown over an
 * owner window and yields a PaymentCollection. Cash-back, reversal and cancel-message calls take
 * the draft or the owner. PaymentActivator switches cash, cheque and card availability, and a
 * validator checks the payment list.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Devices;

namespace Albeno.Pos.ProfitApp
{
    internal interface IPaids
    {
        Albeno.Pos.UI.Forms.Base Buffer { get; }
        void Start(Payment payment);
        void OnShortCutKey(Keys keysPressed);
        DialogResult ShowDialog(IWin32Window owner);
        void SetCashBacks(Draft draft, IWin32Window owner);
        PaymentCollection Result { get; }
        SetBacksReturnedGoods ReturnedGoods { get; }
        ProfitAppRequestType CheckProfitAppTransType { get; }
        void CancelCashBacMessageInfo(IWin32Window owner);
        void RevertTransaction(Draft draft, IWin32Window owner);
        void PaymentActivator(bool configurable, bool cash, bool cheque, bool card);
        void PaymentListValidator(IPaymentListValidator validator);
    }
}
