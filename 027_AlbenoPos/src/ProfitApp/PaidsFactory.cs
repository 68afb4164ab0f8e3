/*
 * Creates the payment-stage object for a draft, choosing between direct card payment, a ProfitApp
 * points payment and the ordinary payments flow. For a ProfitApp payment it walks the cashier
 * through modal steps in order: amount entry, QR code entry, a progress window, then one or more
 * service requests through ProfitAppCommand. Two nested loops drive retries: the inner one repeats
 * the request with the same request id after a communication failure, and the outer one restarts
 * from amount entry after a processing failure. A successful response is recorded as a
 * PaymentsCashBack and returned either through OnManual, when the points cover the whole draft, or
 * through the ordinary Paids with the points payment already started.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI;

using ProfitAppAPIv2;
using Deposit = Albeno.Pos.Devices.Deposit;
using Point = System.Drawing.Point;

namespace Albeno.Pos.ProfitApp
{
    internal class PaidsFactory
    {
        /// <summary>
        /// This overload passes a plain EventArgs and the origin point, so the direct-card branch
        /// cannot be taken from here.
        /// </summary>
        internal IPaids OnPaids(IWin32Window owner, Host host, IPosTerminal posTerminal, IFiscal printer, Draft draft, Deposit deposit, bool border, int header, bool registeredLoyalty, IGenerateUserInterface iGeneratePaymentsUserInterface, SetBacksReturnedGoods backsReturnedGoods, IPaymentImplemeter paymentImplemeter, ProfitAppRequestType profitAppHelper)
        {
            return this.OnPaids(owner, host, posTerminal, printer, draft, deposit, border, header, registeredLoyalty, iGeneratePaymentsUserInterface, backsReturnedGoods, paymentImplemeter, profitAppHelper, this.earg, this._location);
        }

        internal IPaids OnPaids(IWin32Window owner, Host host, IPosTerminal posTerminal, IFiscal printer, Draft draft, Deposit deposit, bool border, int header, bool registeredLoyalty, IGenerateUserInterface iGeneratePaymentsUserInterface, SetBacksReturnedGoods backsReturnedGoods, IPaymentImplemeter paymentImplemeter, ProfitAppRequestType profitAppHelper, EventArgs e, Point location)
        {
            var total = draft.Items.Total;
            // This Paids is built from the full draft total before any ProfitApp amount is
            // entered, and it is wrapped by every return path below except OnManual.
            var paids = new Paids(host, posTerminal, printer, total, deposit, border, header, registeredLoyalty, iGeneratePaymentsUserInterface, backsReturnedGoods, paymentImplemeter);
            var eContext = e as ContextEventArgs;
            // Direct card payment needs a terminal and a ContextEventArgs with the DirectCards
            // context, and it takes priority over any ProfitApp request type.
            if (posTerminal != null && eContext != null && eContext.Context == ClickContext.DirectCards)
            {
                // card direct
                return new OnPaidsCardsDirect(paids, host, total, location, posTerminal.TransactionTimeout);
            }
            if (profitAppHelper == ProfitAppRequestType.Payment)
            {
                bool repeatCall = false;
                do
                {
                    #region ProfitApps calls
                    Logger.Log.InfoFormat("Generating ProfitApps in Paids");
                    using (Amount amount = new Amount(draft.Items.Total, Strings.List[927], Strings.List[928]))
                    {
                        amount.ShowDialog(owner);
                        // total is replaced by the entered amount even before the dialog result is
                        // checked. That amount is what the request charges and what is later
                        // compared with the draft total.
                        total = amount.TotalAmount;
                        if (amount.DialogResult != DialogResult.OK)
                        {
                            Logger.Log.InfoFormat("ProfitAppRequestType.Payment >> Cancel ... ODUSTALI STE OD PLAĆANJA BODOVIMA");
                            MessageAlert.Show(owner, "ODUSTALI STE OD PLAĆANJA BODOVIMA");
                            // Cancelling, entering a zero or negative amount, or leaving the code
                            // empty all return ordinary payments with the ProfitApp request type
                            // reset to None.
                            return new OnPaids(paids, host, ProfitAppRequestType.None);
                        }
                        if (total <= 0)
                        {
                            Logger.Log.InfoFormat("ProfitAppRequestType.Payment >> total is less/equal zero");
                            MessageAlert.Show(owner, "NISTE UNELI IZNOS, ODUSTALI STE OD PLAĆANJA BODOVIMA");
                            return new OnPaids(paids, host, ProfitAppRequestType.None);
                        }
                    }

                    string code = string.Empty;
                    using (ManualCodeNumeric numeric = new ManualCodeNumeric(ManualCodeNumericCheckType.None))
                    {
                        numeric.ShowDialog(owner);
                        code = numeric.BUFFER;
                    }
                    if (string.IsNullOrEmpty(code))
                    {
                        Logger.Log.InfoFormat("GetCode on ProfitAppManager => CODE EMPTY");
                        MessageAlert.Show(owner, "NISTE UNELI QR KOD, ODUSTALI STE OD PLAĆANJA BODOVIMA");
                        return new OnPaids(paids, host, ProfitAppRequestType.None);
                    }
                    // This is integer division of the configured timeout: 30000 ms shows 30
                    // seconds and 1500 ms shows 1.
                    int waitProgressSeconds = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp).TimeOutMillisec / 1000;
                    // The position centers a 480 by 140 area on the primary screen; on a 1920 by
                    // 1080 screen it is placed at (720, 470).
                    var cd = WaitProgress.Show("OBRADA U TOKU...MOLIM SAČEKAJTE", new Point((Screen.PrimaryScreen.Bounds.Width - 480) / 2, (Screen.PrimaryScreen.Bounds.Height - 140) / 2), waitProgressSeconds, 0f, 100, new Point(365, 5), new Point(132, 5), Fonts.Bold8, Fonts.Regular8);
                    // Generated once per amount and code entry, so communication retries in the
                    // inner loop resend the same id, while a processing-error retry through the
                    // outer loop gets a new one.
                    string requestId = new RequestIdGenerator().RequestId;
                    int repeal = 0;

                    do
                    {
                        // A new command is built for each attempt, sharing the same progress
                        // window, paids and draft.
                        ProfitAppCommand command = new ProfitAppCommand(host, code, total, cd, paids, draft, registeredLoyalty);
                        ProfitAppPaymentResponceError profitAppPayment = command.ProfitAppRequest(requestId);
                        var profitAppPaymentResponce = profitAppPayment.Responce;
                        if (profitAppPayment.Error == null)
                        {
                            repeal = 0;
                            #region NO_ERROR
                            // An error-free reply with a null response falls through to the status
                            // checks below, just like a failure.
                            if (profitAppPaymentResponce != null)
                            {
                                Logger.Log.InfoFormat("Leaving ProfitApps ProfitAppPayment ==> DialogResult.OK....adding payment");
                                var ProfitAppPayment = command.GetProfitApp;
                                Logger.Log.InfoFormat("Leaving ProfitApps ProfitAppPayment ==> payment added id:{0}, name:{1}", ProfitAppPayment.Id, ProfitAppPayment.Name);
                                // The displayed payment name is overwritten after the original id
                                // and name are logged.
                                ProfitAppPayment.Name = "PROFITAPP - plaćanje /iznos/";
                                PaymentsCashBack paymentsCashBack = new PaymentsCashBack()
                                {
                                    Pk_Id = 0, //DB
                                    RequestId = profitAppPaymentResponce.request_id,
                                    TransactionId = Converter.Convert2Long(profitAppPaymentResponce.transaction_id),
                                    TransactionFee = Converter.Convert2Decimal(profitAppPaymentResponce.transaction_fee),
                                    CashBack = Converter.Convert2Decimal(profitAppPaymentResponce.cashback),
                                    Currency = profitAppPaymentResponce.currency,
                                    AppRequestType = ProfitAppRequestType.Payment,
                                    RequestParameter = profitAppPayment.RequestParameters,
                                    CashbackBaseAmountPayment = profitAppPayment.Cashback_base_amount_payment,
                                    PayLoad = profitAppPayment.Payload
                                };
                                // When the points cover exactly the draft total, the payment
                                // finishes through OnManual, which carries the cash-back record
                                // and skips the ordinary Paids. For any other amount, the points
                                // payment is started on paids and the rest is left to be paid
                                // normally.
                                if (draft.Items.Total == total)
                                {
                                    //Manual generated command
                                    IPaids paidsManual = new OnManual(profitAppHelper);
                                    paidsManual.Start(ProfitAppPayment);
                                    paidsManual.Result.PaymentsCashBack = paymentsCashBack;
                                    return paidsManual;
                                }
                                // Keeps the request parameters, group list, base amount and
                                // transaction id with the payment so it can be cancelled later.
                                ProfitAppPayment.PaymentsCashBackCancelParameter = new PaymentsCashBackCancelParameters(command.GetProfitAppPaymentParameter, command.GetProfitAppCashBackGroupsList, paymentsCashBack.CashbackBaseAmountPayment, paymentsCashBack.TransactionId);
                                paids.Start(ProfitAppPayment);
                                return new OnPaids(paids, host, profitAppHelper, paymentsCashBack);
                            }
                            #endregion
                        }
                        // Cleared on every failed attempt, so the outer loop repeats only when the
                        // processing-error dialog below sets it again.
                        repeatCall = false;
                        // HTTP and timeout failures count as communication errors; every other
                        // status counts as a processing error.
                        if (profitAppPayment.StatusType == ProfitAppStatusType.HTTPException || profitAppPayment.StatusType == ProfitAppStatusType.TimeOutException)
                        {
                            Logger.Log.InfoFormat("profitAppPayment.StatusType = " + profitAppPayment.StatusType);
                            #region ERROR Communication
                            var dialogRepeatCall = PermitDialogOnRepeat(owner, (profitAppPayment.Error == null ? "Predviđeno vreme za komunikaciju sa servisom je isteklo." : profitAppPayment.Error.Message), "Ponoviti pokušaj transakcije?");
                            if (dialogRepeatCall == ThreeStateResultType.Cancel)
                            {
                                Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....cancel. return to receipt");
                                // Cancel stops the inner loop; because repeatCall stays false,
                                // both loops end and the method falls through to the final return.
                                repeal = 0;
                            }
                            if (dialogRepeatCall == ThreeStateResultType.Ok)
                            {
                                // Ok keeps the inner loop going with the same code, amount and
                                // request id.
                                repeal++;
                                Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....repeated call => " + repeal);
                            }
                            #endregion
                        }
                        else
                        {
                            // A processing error always ends the inner loop; if the cashier
                            // chooses to retry, the flow restarts from amount entry.
                            repeal = 0;
                            Logger.Log.InfoFormat("profitAppPayment.StatusType = {0}, has error message: {1}, raise dialog", profitAppPayment.StatusType, (profitAppPayment.Error == null ? "Greška prilikom obrade odgovora servisa profitApp" : profitAppPayment.Error.Message));
                            #region ERROR Processing
                            var dialogRepeatCall = PermitDialogOnRepeat(owner, (profitAppPayment.Error == null ? "Greška prilikom obrade odgovora servisa profitApp" : profitAppPayment.Error.Message), "Pokušati ponovo?");
                            if (dialogRepeatCall == ThreeStateResultType.Cancel)
                            {
                                Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....cancel. return to receipt");
                            }
                            if (dialogRepeatCall == ThreeStateResultType.Ok)
                            {
                                repeatCall = true;
                                Logger.Log.InfoFormat("Generating ProfitApps in Paids.SetCashBacks....repeated call => {0}, #onErrorRepeat#", repeal);
                            }
                            #endregion
                        }
                    }
                    while (repeal > 0);
                    #endregion
                }
                while (repeatCall);
            }
            // This return is also reached after a declined retry, so the returned object keeps the
            // incoming request type.
            return new OnPaids(paids, host, profitAppHelper);
        }

        /// <summary>
        /// Shows a centered modal Permit with the given message and footer and returns its
        /// three-state answer; callers act only on Ok and Cancel.
        /// </summary>
        private ThreeStateResultType PermitDialogOnRepeat(IWin32Window owner, string message, string footer)
        {
            Permit dialogRepeatCall = new Permit(message, footer, true);
            dialogRepeatCall.CustomButtonText(632, 6);
            dialogRepeatCall.StartPosition = FormStartPosition.CenterScreen;
            dialogRepeatCall.ShowDialog(owner);
            return dialogRepeatCall.Result;
        }

        /// <summary>
        /// These are the defaults used by the short OnPaids overload.
        /// </summary>
        EventArgs earg = new EventArgs();
        Point _location = new Point(0, 0);
    }
}
