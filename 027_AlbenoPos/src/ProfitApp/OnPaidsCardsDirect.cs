/*
 * Runs a card payment straight on the POS terminal for a fixed total instead of showing the Paids
 * dialog. ShowDialog displays a progress window at the given location and timeout, calls
 * paids.CardSCO with the total, then closes the window. An empty message maps to OK; a non-empty
 * one is shown as an alert and maps to Cancel. Buffer, Start, shortcut keys, Result and
 * ReturnedGoods forward to paids, the ProfitApp members do nothing, and CheckProfitAppTransType
 * always reports None.
 */
using System;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Displays.Ocd.Client;
using Albeno.Pos.SCO;

namespace Albeno.Pos.ProfitApp
{
    internal class OnPaidsCardsDirect : IPaids
    {
        readonly Paids paids;
        readonly Host host;
        /// <summary>
        /// Amount handed to the terminal; fixed at construction, independent of anything entered in
        /// the form.
        /// </summary>
        readonly decimal total;
        readonly Point location;
        /// <summary>
        /// Passed to WaitProgress.Show as its time limit.
        /// </summary>
        readonly float timeout;

        internal OnPaidsCardsDirect(Paids paids,
                                    Host host,
                                    decimal total,
                                    Point location,
                                    float timeout)
        {
            this.paids = paids;
            this.host = host;
            this.total = total;
            this.location = location;
            this.timeout = timeout;
        }

        public Base Buffer
        {
            get { return paids; }
        }

        public void Start(Payment payment)
        {
            paids.Start(payment);
        }

        public void OnShortCutKey(Keys keysPressed)
        {
            paids.OnShortCutKey(keysPressed);
        }

        public void SetCashBacks(Draft draft,
                                 IWin32Window owner)
        {
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            OnLogger.OnInfoLog("Starting protocol for direct payment via pos terminal");

            WaitProgress wait =
                    WaitProgress.Show(Albeno.Pos.UI.Strings.List[476],
                                      location, timeout, 0, 100,
                                      new Point(365, 5), new Point(132, 5),
                                      Fonts.Bold8, Fonts.Regular8);

            wait.StartUp();
            // CardSCO reports through buffer: empty means success, any text is the reason shown to
            // the operator.
            string buffer = string.Empty;
            this.paids.CardSCO( total, out buffer);
            // The progress window is closed on both outcomes before the result is examined.
            wait.SpeedUp();
            wait.Hide();
            wait.Close();

            if (!string.IsNullOrEmpty(buffer))
            {
                OnLogger.OnErrorLog(string.Format("Direct payment via pos terminal not successful: {0}", buffer));
                MessageAlert.Show(owner, buffer);
                return DialogResult.Cancel;
            }
            OnLogger.OnErrorLog("Direct payment via pos terminal finished.");
            return DialogResult.OK;
        }

        public PaymentCollection Result
        {
            get { return this.paids.Result; }
        }

        public Albeno.Pos.UI.Forms.SetBacksReturnedGoods ReturnedGoods
        {
            get { return paids.ReturnedGoods; }
        }

        public ProfitAppRequestType CheckProfitAppTransType
        {
            get { return ProfitAppRequestType.None; }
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
