/*
 * Wraps a Paids form behind IPaids and adds ProfitApp handling on top of its ordinary payment
 * flow. Most members forward to paids. SetCashBacks runs an interactive loop that asks for a code,
 * calls the cash-back service and stores the returned record on paids.Result. The Result getter
 * attaches a preset PaymentsCashBack when the mode is Payment, and RevertTransaction sends a
 * cancel request for a receipt that carries a ProfitApp record and stores the outcome through the
 * host. The profitAppHelper mode is shared state: an empty code in SetCashBacks resets it to None,
 * which also silences CancelCashBacMessageInfo.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using System;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Windows.Forms;

namespace Albeno.Pos.ProfitApp
{
    using ProfitApp = ProfitAppAPIv2;

    internal class OnPaids : IPaids
    {
        Paids paids;
        Host host;
        /// <summary>
        ///     /UPIS/PLATI
        /// </summary>
        private ProfitAppRequestType profitAppHelper;
        /// <summary>
        /// Cash-back record from the four-argument constructor; only the Result getter reads it,
        /// and only in Payment mode.
        /// </summary>
        private PaymentsCashBack paymentsCashBack;
        /// <summary>
        /// Request id sent with cash-back calls. It is created at construction unless the mode is
        /// None, and SetCashBacks replaces it after any failure other than Timeout or NoConnection.
        /// </summary>
        private string requestId;

        internal OnPaids(Paids paids, Host host, ProfitAppRequestType profitAppHelper)
        {
            this.paids = paids;
            this.host = host;
            this.profitAppHelper = profitAppHelper;
            
            // With mode None no id is generated and requestId stays null until SetCashBacks
            // replaces it after a failure.
            if (profitAppHelper != ProfitAppRequestType.None)
            {
                requestId = new RequestIdGenerator().RequestId;
            }
        }

        /// <summary>
        /// Runs the three-argument constructor first, so requestId is already generated when the
        /// cash-back record is stored.
        /// </summary>
        internal OnPaids(Paids paids, Host host, ProfitAppRequestType profitAppHelper, PaymentsCashBack paymentsCashBack) : this(paids, host, profitAppHelper)
        {
            this.paymentsCashBack = paymentsCashBack;
        }
        /// <summary>
        /// Shows a modal Permit centred on screen with the given message and footer and returns the
        /// operator's three-state choice; callers treat Ok as retry and Cancel as give up.
        /// </summary>
        private ThreeStateResultType PermitDialogOnRepeat(IWin32Window owner, string message, string footer)
        {
            Permit permit = new Permit(message, footer, true);
            permit.CustomButtonText(632, 6);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(owner);

            return permit.Result;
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
            // Without a form result there is nothing to attach a record to, and the routine
            // applies only in CashBack mode.
            if (paids.Result == null)
                return;
            if (profitAppHelper != ProfitAppRequestType.CashBack)
                return;

            // The loop repeats while retryCount is above zero: success and Cancel set it to 0, and
            // each Ok after a failure adds one.
            var retryCount = 0;
            // Seeded with EmptyStatus so the first pass always asks for a code.
            ProfitAppPaymentResponceError profitBackResponce = new ProfitAppPaymentResponceError(new Errors(""), ProfitApp.ProfitAppStatusType.EmptyStatus);
            string code = string.Empty;
            do
            {
                Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....total (DraftItem) = " + draft.Items.Total);

                // A new code is requested on the first pass and after Completed, Insufficient or
                // Error. After Timeout or NoConnection the previous code is kept and sent again.
                if (profitBackResponce.StatusType == ProfitApp.ProfitAppStatusType.EmptyStatus
                    || profitBackResponce.StatusType == ProfitApp.ProfitAppStatusType.Completed
                    || profitBackResponce.StatusType == ProfitApp.ProfitAppStatusType.Insufficient
                    || profitBackResponce.StatusType == ProfitApp.ProfitAppStatusType.Error)
                {
                    using (var numeric = new Albeno.Pos.UI.Forms.ManualCodeNumeric(ManualCodeNumericCheckType.Dialog))
                    {
                        numeric.ShowDialog(owner);
                        code = numeric.BUFFER;
                    }
                }

                // An empty entry ends the whole routine and switches the mode to None.
                // CheckProfitAppTransType then reports None and CancelCashBacMessageInfo shows
                // nothing.
                if (string.IsNullOrEmpty(code))
                {
                    Logger.Log.InfoFormat("GetCode on ProfitAppManager => CODE EMPTY");
                    MessageAlert.Show(owner, "NISTE UNELI QR KOD, ODUSTALI STE OD UPISA BODOVA");
                    profitAppHelper = ProfitAppRequestType.None;
                    return;
                }

                // Converts the configured timeout to whole seconds by integer division, e.g. 30000
                // ms gives 30 and 1500 ms gives 1.
                int timeLength = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp).TimeOutMillisec / 1000;

                Logger.Log.InfoFormat("GetCode on ProfitAppManager => " + code);
                // The position subtracts 480 and 140 from the screen size and halves the result;
                // on a 1920x1080 screen the point is (720, 470).
                WaitProgress wait = WaitProgress
                        .Show("UPISA BODOVA U TOKU...MOLIM SAČEKAJTE",
                              new Point((Screen.PrimaryScreen.Bounds.Width - 480) / 2,
                                        (Screen.PrimaryScreen.Bounds.Height - 140) / 2),
                                timeLength,  0.0f, 100,
                                new Point(365, 5), new Point(132, 5),
                                Fonts.Bold8, Fonts.Regular8);

                // The command receives the progress window along with host, code and draft; after
                // a timeout the same requestId is reused.
                ProfitAppCommandCashBack profitApp = new ProfitAppCommandCashBack(host, code, draft, wait);
                profitBackResponce = profitApp.Request(requestId);

                // On success the record replaces any PaymentsCashBack already on paids.Result,
                // with Pk_Id 0 and the service's string ids and amounts converted to long and
                // decimal.
                if (profitBackResponce.Error == null)
                {
                    retryCount = 0;

                    var result = profitBackResponce.Responce;

                    // A successful call with no response body stores nothing, and the loop still
                    // ends because retryCount is 0.
                    if (result != null)
                    {
                        paids.Result.PaymentsCashBack = new PaymentsCashBack
                        {
                            Pk_Id = 0,
                            RequestId = result.request_id,
                            TransactionId = Albeno.Pos.SCO.Converter.Convert2Long(result.transaction_id),
                            TransactionFee = Albeno.Pos.SCO.Converter.Convert2Decimal(result.transaction_fee),
                            CashBack = Albeno.Pos.SCO.Converter.Convert2Decimal(result.cashback),
                            Currency = result.currency,
                            AppRequestType = ProfitAppRequestType.CashBack,
                            RequestParameter = profitBackResponce.RequestParameters,
                            PayLoad = profitBackResponce.Payload
                        };
                    }
                }
                else
                {
                    var message = profitBackResponce.Error.Message;
                    var footer = "Pokušati ponovo?";

                    // Timeout and NoConnection keep the current requestId, so a retry repeats the
                    // same request; any other error gets a fresh requestId before the operator is
                    // asked.
                    if (profitBackResponce.StatusType == ProfitApp.ProfitAppStatusType.Timeout || profitBackResponce.StatusType == ProfitApp.ProfitAppStatusType.NoConnection)
                    {
                        Logger.Log.InfoFormat("profitAppPayment.StatusType = " + profitBackResponce.StatusType);
                        message = profitBackResponce.Error.Message;
                        footer = "Ponoviti pokušaj transakcije?";
                    }
                    else
                    {
                        requestId = new RequestIdGenerator().RequestId;
                        Logger.Log.InfoFormat("OnPaids/ProfitAppCashBack/GenerateRequestId => Generating new requestId = " + requestId);
                    }

                    // The operator decides whether to retry, whatever the error type.
                    var trdMessage = PermitDialogOnRepeat(owner, message, footer);

                    // Cancel leaves paids.Result without a cash-back record from this attempt.
                    if (trdMessage == ThreeStateResultType.Cancel)
                    {
                        Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....aborted after => " + retryCount);
                        retryCount = 0;
                    }

                    if (trdMessage == ThreeStateResultType.Ok)
                    {
                        retryCount += 1;
                        Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....repeated call => " + retryCount);
                    }
                }
            } while (retryCount > 0);
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            return paids.ShowDialog(owner);
        }

        /// <summary>
        /// In Payment mode each read copies the constructor's cash-back record onto paids.Result,
        /// overwriting what was there, even when that record is null. Other modes return
        /// paids.Result unchanged.
        /// </summary>
        public PaymentCollection Result
        {
            get
            {
                if (this.paids.Result != null && this.profitAppHelper == ProfitAppRequestType.Payment)
                {
                    this.paids.Result.PaymentsCashBack = this.paymentsCashBack;
                }

                return paids.Result;
            }
        }

        public Albeno.Pos.UI.Forms.SetBacksReturnedGoods ReturnedGoods
        {
            get { return paids.ReturnedGoods; }
        }

        public ProfitAppRequestType CheckProfitAppTransType
        {
            get { return this.profitAppHelper; }
        }

        /// <summary>
        /// The message is shown only in CashBack mode, so it stays silent once an empty code has
        /// reset the mode to None.
        /// </summary>
        public void CancelCashBacMessageInfo(IWin32Window owner)
        {
            if (profitAppHelper == ProfitAppRequestType.CashBack)
                MessageAlert.Show(owner, "Odustali ste od sakupljanja bodova." + Environment.NewLine + "Pritisnite taster PROFITAPP za ponovno pokretanje opcije.");
        }

        public void RevertTransaction(Draft draft, IWin32Window owner)
        {
            // Only receipts with at least one payment and an attached ProfitApp record need
            // reverting.
            if (draft.Payments == null || draft.Payments.Count == 0 || draft.Payments.PaymentsCashBack == null) return;

            decimal paidsAmount = 0;
            // Each revert uses its own new request id, independent of the requestId field.
            string _requestId = new RequestIdGenerator().RequestId;
            
            // For Payment records the amount sent with the cancel is the original request's
            // BaseAmount; a CashBack record cancels with 0.
            if (draft.Payments.PaymentsCashBack.AppRequestType == ProfitAppRequestType.Payment)
            {
                paidsAmount = SCO.Converter.Convert2Decimal(draft.Payments.PaymentsCashBack.RequestParameter.BaseAmount);
            }

            Logger.Log.InfoFormat("RevertTransaction while dropping receipt. payment_amount = {0}, requestId = {1}", paidsAmount, _requestId);
            ProfitAppCommandCancel command = new ProfitAppCommandCancel(this.host, draft, paidsAmount, _requestId);
            ProfitAppCancelResponceError backResponce = null;
            int _flag = 0;

            // Repeats the cancel while the operator confirms retries. No error, or an error with
            // EmptyStatus, ends the loop without asking.
            do
            {
                backResponce = command.Request();

                if (backResponce.Error != null && backResponce.StatusType != ProfitApp.ProfitAppStatusType.EmptyStatus)
                {
                    Logger.Log.InfoFormat("Error on void profitApp transaction while dropping receipt. Receipt has ProfitApp transaction. Error = " + backResponce.Error.Message);

                    var rto = PermitDialogOnRepeat(owner, "Predviđeno vreme za komunikaciju sa servisom je isteklo.", "Ponoviti pokušaj transakcije?");

                    if (rto == ThreeStateResultType.Cancel)
                    {
                        Logger.Log.InfoFormat("On timeout exception...ProfitApp revert-cashBack....cancelled");
                        _flag = 0;
                    }

                    if (rto == ThreeStateResultType.Ok)
                    {
                        _flag += 1;
                        Logger.Log.InfoFormat("On timeout exception...ProfitApp revert-cashBack.... OK ....repeated call => " + _flag);
                    }
                }
                else
                {
                    _flag = 0;
                }
            } while (_flag > 0);


            // Only a successful final response is stored; after Cancel or a failure the method
            // returns without recording anything.
            if (backResponce.Error == null)
            {
                var result = backResponce.Responce;

                if (result != null)
                {
                    // The new record is marked Cancel and takes its ids and amounts from the
                    // cancel response.
                    var cashBack = new PaymentsCashBack
                    {
                        Pk_Id = 0,
                        RequestId = result.request_id,
                        TransactionId = Albeno.Pos.SCO.Converter.Convert2Long(result.transaction_id),
                        TransactionFee = Albeno.Pos.SCO.Converter.Convert2Decimal(result.transaction_fee),
                        CashBack = Albeno.Pos.SCO.Converter.Convert2Decimal(result.cashback),
                        Currency = result.currency,
                        AppRequestType = ProfitAppRequestType.Cancel,
                        PayLoad = backResponce.Payload
                    };

                    // Combines the original record's code and receipt amount with the cancel
                    // response's cash-back base and the current cashier and terminal. The receipt
                    // link uses the point's receipt counter minus one, whereas ProfitAppCommand
                    // uses the counter itself.
                    var paymentParameter = new ProfitApp.ProfitAppPaymentParameter
                    {
                        Code = draft.Payments.PaymentsCashBack.RequestParameter.Code,
                        Currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName,
                        CashierCode = host.User.Id,
                        BaseAmount = backResponce.RequestParameters.CashbackBase,
                        ReceiptAmount = draft.Payments.PaymentsCashBack.RequestParameter.ReceiptAmount,
                        ReceiptNumber = new WposDocument2ReceiptLink(host.User.Point.Sector.Id.ToString(), host.PosNumber.ToString(),
                                                (host.User.Point.Receipt - 1).ToString(), host.User.Ptr, "{1}-{2}", new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode)).GetLink,
                        RequestId = result.request_id,
                        TerminalId = host.PosNumber.ToString(),
                        TerminalName = host.User.Point.Name
                    };

                    cashBack.RequestParameter = paymentParameter;

                    // Stored against the original transaction id, together with the amount sent in
                    // the cancel.
                    host.InsertRacunZaglavljeProfitApp(cashBack, draft.Payments.PaymentsCashBack.TransactionId, paidsAmount);
                }
            }
        }

        /// <summary>
        /// The switches reach paids only when configurable is true, and any exception thrown by
        /// paids is swallowed.
        /// </summary>
        public void PaymentActivator(bool configurable, bool cash, bool cheque, bool card)
        {
            try
            {
                if (configurable)
                {
                    paids.PaymentActivator(cash, cheque, card);
                }
            }
            catch { }
        }

        /// <summary>
        /// Any exception thrown by the form's validator handling is swallowed, so callers see no
        /// failure.
        /// </summary>
        public void PaymentListValidator(IPaymentListValidator validator)
        {
            try
            {
                paids.PaymentListValidator(validator);
            }
            catch { }
        }
    }
}
