/*
 * Implements IPaids with no dialog at all. Payments handed to Start are gathered in a collection
 * that Result returns. ShowDialog returns DialogResult.None, and the cash-back, cancel, revert,
 * activation and validation members do nothing. The request type given to the constructor is only
 * reported back through CheckProfitAppTransType.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

namespace Albeno.Pos.ProfitApp
{
    internal class OnManual : IPaids
    {
        /// <summary>
        ///     /UPIS/PLATI
        /// </summary>
        private ProfitAppRequestType profitAppHelper;
        /// <summary>
        /// Each Start call adds to this collection and nothing here removes entries, so Result
        /// holds every payment added over the object's life.
        /// </summary>
        private PaymentCollection results = new PaymentCollection();

        internal OnManual(ProfitAppRequestType profitAppHelper)
        {
            this.profitAppHelper = profitAppHelper;
        }

        public Base Buffer
        {
            // No Paids form stands behind this implementation, so callers get null.
            get { return null; }
        }

        public void Start(Payment payment)
        {
            this.results.Add(payment);
        }

        public void OnShortCutKey(Keys keysPressed)
        {
        }

        public void SetCashBacks(Draft draft,
                                 IWin32Window owner)
        {
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            return DialogResult.None;
        }

        public PaymentCollection Result
        {
            get { return this.results; }
        }

        public Albeno.Pos.UI.Forms.SetBacksReturnedGoods ReturnedGoods
        {
            // Each read returns a new default instance, not a stored one.
            get { return new SetBacksReturnedGoods(); }
        }

        public ProfitAppRequestType CheckProfitAppTransType
        {
            get { return this.profitAppHelper; }
        }

        public void CancelCashBacMessageInfo(IWin32Window owner)
        {
        }

        public void RevertTransaction(Draft draft, IWin32Window owner)
        {
        }

        public void PaymentActivator(bool configurable, bool cash, bool cheque, bool card)
        {
        }

        public void PaymentListValidator(IPaymentListValidator validator)
        {
        }
    }
}
