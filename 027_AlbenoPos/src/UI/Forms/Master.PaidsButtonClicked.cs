/*
 * Handles the payment button on the master sales form: it checks whether payment may start,
 * collects payments through a modal dialog and closes the bill on the fiscal device. When
 * host.Kpos2 is null, coupons, redeem offers and receipt modifiers are applied first, then a Draft
 * is paid through an IPaids dialog and closed by CloseBill, with repeat attempts for result 349 on
 * TmSrb devices. When Kpos2 is set, the receipt is priced as a Box, optionally with a card bonus,
 * and closed by CloseBillKpos2. In that branch, a receipt with items but a zero total is sent as a
 * draft once the user's right 18 is confirmed. Each payment dialog swaps the shared buffer field
 * to the dialog and turns the QR reader on, then restores both when the dialog closes.
 */
#region Using directives

using Albeno.Pos.SCO;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
// ReSharper disable RedundantUsingDirective
using Albeno.Displays.Ocd.Client;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI.Controls;
using log4net;
using log4net.Core;
using Microsoft.Win32;
// ReSharper restore RedundantUsingDirective
using Base = Albeno.Pos.UI.Forms.Base;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using Deposit = Albeno.Pos.Devices.Deposit;
using Digits = Albeno.Pos.Formats.Digits;
using static Albeno.Pos.Search;

#endregion

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        private void buttonPaids_Clicked(
            object sender,
            EventArgs e)
        {
            // TrainingLite mode shows the training restriction instead of starting payment, so
            // nothing below runs in that mode.
            if (trainingMode == TrainingModeFiscalType.TrainingLite)
            {
                buttonTrainingRestriction_Clicked(sender, new EventArgsOnTraining());
                return;
            }
            // Packages are added before any check that can cancel the payment. The
            // cancelled-dialog path calls RemovePackages to take them back out.
            AddPackages();
            logOnPos.ActionLog("[INFO] [NAPLATA TASTER]", 31, ILogOnPosType.MLP_PAYMENT_IN);

            // Self-scan receipts in Mscan mode are not paid while the EnableMScan button's Ptr is
            // 897. The alert gives the cashier the steps to end or cancel the basket first.
            if ((receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan) && buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 897)
            {
                MessageAlert.Show(this, "Ukoliko želite da odustanete od provere morate deaktivirati korpu na sledeći način" + Environment.NewLine + System.Environment.NewLine + "- Pritisnite taster [Ostalo\\ Kasa\\ Sken za tren – Završetak računa]" + Environment.NewLine + "- Zatim pritisnite [Sken za tren – Odustani]");
                return;
            }

            // Two separate closing paths. Without a Kpos2 host the Draft/IPaids/CloseBill path
            // runs; otherwise the Box/Paids/CloseBillKpos2 path runs.
            if (host.Kpos2 == null)
            {
                // Payment starts only for a positive total. Cover() is called only when the sector
                // has Cover set, and it must return true. Gratis() is called only when a Gratis
                // setting exists, and it must return false. If any of these fails, the method ends
                // without doing anything.
                if (receiptsMaster.Receipt.Total > 0 && (!host.User.Point.Sector.Cover || Cover()) && (host.User.Point.Sector.Gratis == null || !Gratis()))
                {
                    // Loyalty card validator coupons are added before Card() runs. A true result
                    // from Card() ends the click before any coupon selection or receipt
                    // modification.
                    AddLoyaltyCardValidatorCoupons();
                    if (Card())
                        return;

                    // Barcode coupons from the receipt go to a bill-discount selector built by the
                    // factory. The last argument is true only when EnableDiscountCouponActivation
                    // equals 2.
                    BarcodeBillDiscountSelectfactory.Create(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, host.User.Point.StaticItems.GetInteger(StaticItemType.EnableDiscountCouponActivation) == 2).Select(this);
                    RedeemOfferCheck();

                    // Applies the receipt modifiers after coupons and redeem offers have been
                    // chosen. The draft-modification, unused-barcode, deposit-failure and
                    // cancelled-payment exits call ReverseReceipt to undo this.
                    receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);

                    // The end-of-bill promo message is prepared after modifiers are applied, so it
                    // sees the modified receipt.
                    OnInitializeBillPromoMessage(PromoMessageOnScreenType.EndOfBill);

                    // The payment dialog opens only when PerformPayments returns false for the payment button
                    // keys.
                    if (!PerformPayments(buttonPayments.ButtonKeysArgs))
                    {
                        // The fiscal device fills the Deposit object, which is later passed to the
                        // payment dialog. A null Errors result means the call succeeded.
                        Deposit deposit = new Deposit();
                        Errors error = fiscal.Deposit(deposit, 0);
                        if (error == null)
                        {
                            // The draft is built from the receipt as modified above. ModifyDraft
                            // then adjusts it for a normal closing before it is shown and paid.
                            Draft draft = receiptsMaster.Draft();

                            error = ModifyDraft(draft, BillClosingType.Normal);
                            if (error != null)
                            {
                                // A ModifyDraft error is shown and the receipt modifiers are
                                // reversed, so the receipt returns to its state from before the
                                // click.
                                Message.Show(this, Strings.List[0], Strings.List[894], error.Message);
                                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                return;
                            }
                            if (!CheckUnusedBarcodes(draft))
                            {
                                // The flag is cleared so CheckUnusedBarcodes runs again on the
                                // next payment attempt.
                                unusedBarcodesChecked = false;
                                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                return;
                            }

                            // ReSharper disable StringLiteralTypo
                            fiscal.Display(
                                    String.Format("{0}{1,-10}{2,10}",
                                        Strings.List[118],
                                        (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local),
                                        draft.Items.Total.ToString("N2", Digits.LocalFull)));

                            // The secondary display shows the item count (items minus deleted) and
                            // the draft total, in the same figures sent to the fiscal display just
                            // above.
                            secondaryDisplay.Display(
                        Strings.List[822].ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count -
                                                              receiptsMaster.Receipt.Deleted).ToString(Digits.Local),
                        String.Empty, string.Empty, string.Empty,
                        string.Empty,
                        draft.Items.Total.ToString("N2", Digits.LocalFull) + String.Empty, "");
                            // ReSharper restore StringLiteralTypo
                            var shortCutKeys = buttonPayments.ButtonKeysArgs;

                            // The form stays disabled for the whole payment dialog and the bill
                            // closing. Both the paid and cancelled outcomes reach Enabled = true
                            // below.
                            Enabled = false;
                            // The factory receives everything the dialog needs to take payments
                            // for this draft. This includes the deposit, the printer border and
                            // header, whether modifiers are active, a payment UI generator chosen
                            // by PaymentAdditionalUI, the returned-goods state, a tax-free payment
                            // implementer, the ProfitApp request state, the click arguments and
                            // the input box location.
                            IPaids paids = new PaidsFactory().OnPaids(
                                                  this,
                                                  host,
                                                  posTerminal,
                                                  fiscal,
                                                  draft,
                                                  deposit,
                                                  fiscal.PaidBorder,
                                                  fiscal.PaidHeader,
                                                  receiptModifiersManager.IsActive,
                                                  GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)),
                                                  backsReturnedGoods,
                                                  new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy),
                                                    profitAppHelper,
                                                    e,
                                                    textInputStart.Location
                                                  );
                            // While the dialog is open, buffer refers to the dialog's buffer, so
                            // input handled through buffer goes to the dialog. It is set back to
                            // this right after ShowDialog returns.
                            buffer = paids.Buffer;
                            SetReaderQR(true);
                            paids.Start(null);
                            // The shortcut keys were read from buttonPayments before the form was
                            // disabled. They are passed to the dialog after Start so a preselected
                            // payment key can take effect.
                            paids.OnShortCutKey(shortCutKeys);
                            paids.ShowDialog(this);
                            buffer = this;

                            SetReaderQR(false);    

                            // Cash backs are set from the dialog whether it was paid or cancelled.
                            // The ProfitApp transaction type the dialog settled on is kept for
                            // later clicks.
                            paids.SetCashBacks(draft, this);
                            profitAppHelper = paids.CheckProfitAppTransType;

                            Refresh();

                            // A null Result means the dialog was cancelled, which leads to the
                            // cleanup branch. Returned goods are copied back in either case.
                            PaymentCollection payments = paids.Result;
                            backsReturnedGoods = paids.ReturnedGoods;

                            if (payments != null)
                            {
                                // A new draft is taken from the receipt, not the one shown in the
                                // dialog. The collected payments and returned goods are attached
                                // to it, and it goes through ModifyDraft again before closing.
                                Draft l_Draft = receiptsMaster.Draft();
                                l_Draft.Payments = payments;
                                EftPaymentPrintSlip.Print(l_Draft.Payments, fiscal, 2);
                                l_Draft.BacksReturnedGoods = backsReturnedGoods;
                                error = ModifyDraft(l_Draft, BillClosingType.Normal);
                                // The loyalty voucher question comes after payments are known and
                                // before the bill is closed. FreeGift() then sets the draft's gift
                                // flag.
                                AskForLoyaltyVoucherIssue(l_Draft);

                                error = null;
                                l_Draft.GiftFree = FreeGift();

                                #region Fixing (retries) 349 errors for Serbian fiscals.

                                // Dodat pokusaj ponovne fiskalizacije u slucaju greske 349 koja se desava na Serbian fiskalnim.

                                bool retry = false;
                                // Counts the times the cashier declined to stop after error 349.
                                // It is compared with allowedAttempsIn349Error to decide whether
                                // another CloseBill attempt runs.
                                int retriesCounter = 0;

                                // Limited retries apply only to TmSrb devices. For any other
                                // device the allowed count is 0, so isAlowed349Retries is false.
                                bool isSerbian = fiscal is TmSrb;
                                // FiscalMaxAttempts is clamped to 0..100, so 150 becomes 100 and
                                // -5 becomes 0. Retries are enabled only for a value above 1. A
                                // setting of 1 behaves like no retries.
                                int allowedAttempsIn349Error = (isSerbian ? Math.Max(0, Math.Min(100, host.User.Point.StaticItems.GetInteger(StaticItemType.FiscalMaxAttempts))) : 0);
                                bool isAlowed349Retries = (isSerbian && (allowedAttempsIn349Error > 1));

                                // Each pass makes one CloseBill attempt on the same l_Draft. The
                                // loop repeats only when retry is set in the 349 handling below.
                                do
                                {
                                    retry = false;
                                    error = null;
                                    bool error1Occured = false;

                                    #endregion

                                    // CloseBill returns 0 on success. A non-zero result is used as
                                    // an index into Strings.List for the message; its sign picks
                                    // extra handling. error1Occured and error are filled through
                                    // ref.
                                    int result = CloseBill(l_Draft, true, false, ref error1Occured, ref error);
                                    if (result == 0)
                                    {
                                        // On success the closed draft is passed to OnDraft and
                                        // OnSetTransaction, and the form controls are reset for
                                        // the next receipt.
                                        OnDraft(l_Draft);
                                        OnSetTransaction(l_Draft);
                                        ResetControls();
                                    }
                                    else
                                    {
                                        #region Fixing (retries) 349 errors for Serbian fiscals.

                                        // Dodat pokusaj ponovne fiskalizacije u slucaju greske 349 koja se desava na Serbian fiskalnim.
                                        bool isSerbian349Error = (isAlowed349Retries && (result == 349));

                                        // A failure that cannot be retried undoes the payments and
                                        // receipt at once. For a retryable 349 the undo waits
                                        // until the cashier stops or the limit is reached, so
                                        // l_Draft and paids can be used again.
                                        if (!isSerbian349Error)
                                        {
                                            RevertPaidsAndReceipt(l_Draft, paids);
                                        }

                                        #endregion

                                        // The message index uses the absolute value of the result.
                                        // For example, -5 shows Strings.List[5], followed by the
                                        // error message when one was returned.
                                        Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[result < 0 ? -result : result] + (error == null ? String.Empty : "\n" + error.Message));
                                        if (result < 0)
                                        {
                                            // Only negative results are logged with the ptr-03
                                            // tag. Negative results also lead to closing the form
                                            // below when error1Occured is false.
                                            Logs(l_Draft, "ptr-03");
                                        }

                                        #region Fixing (retries) 349 errors for Serbian fiscals.

                                        // Dodat pokusaj ponovne fiskalizacije u slucaju greske 349 koja se desava na Serbian fiskalnim.

                                        if (result == 349)
                                        {
                                            // Permit.Show returns true when the cashier confirms.
                                            // With retries enabled, an extra line says that
                                            // answering No makes the system retry automatically.
                                            // Confirming stops retrying.
                                            bool isRepeatFiscalize = Permit.Show(
                                                                            this,
                                                                            Strings.List[340]
                                                                            + (isAlowed349Retries ? ("\n\nIzborom NE sistem će ponoviti pokušaj fiskalizacije automatski") : string.Empty),                                                                            
                                                                            Strings.List[341]
                                                                            );
                                            if (isRepeatFiscalize)
                                            {
                                                // For a retryable 349 nothing was undone yet, so it
                                                // is done here. When retries are disabled, the undo
                                                // already happened above and only the controls are
                                                // reset.
                                                if (isSerbian349Error)
                                                {
                                                    RevertPaidsAndReceipt(l_Draft, paids);
                                                }

                                                ResetControls();
                                            }
                                            else
                                            {
                                                // NE želi ponovni pokusaj:

                                                if (isAlowed349Retries)
                                                {
                                                    retriesCounter++;
                                                    // With an allowed count of 3, the first two declines
                                                    // set retry and run CloseBill again. The third
                                                    // decline raises the counter to 3, which is not
                                                    // below 3, so three attempts are made in all.
                                                    if (retriesCounter < allowedAttempsIn349Error)
                                                    {
                                                        retry = true;
                                                    }
                                                    else
                                                    {
                                                        // At the limit the cashier is told the maximum
                                                        // number of attempts was reached and the items will
                                                        // be removed. The event is then logged, and the
                                                        // payments and receipt are undone.
                                                        shortcutsMaster.DisplayTag(
                                                            DisplayTagType.FiscalizationOnLineInfo,
                                                            string.Format(
                                                                "Maksimalan broj pokušaja ponovljene fiskalizacije ({0}) dostignut. Stavke će biti uklonjene.",
                                                                allowedAttempsIn349Error)
                                                                );

                                                        Logs(l_Draft, "ptr-349-max-attempts");

                                                        RevertPaidsAndReceipt(l_Draft, paids);
                                                        ResetControls();
                                                    }
                                                }
                                            }
                                        }

                                        #endregion

                                        // These follow-ups run only when no retry is coming.
                                        // error1Occured resets the draft state. Otherwise a
                                        // negative result closes the form.
                                        if (!retry)
                                        {
                                            if (error1Occured)
                                            {
                                                OnDraftReset();
                                            }
                                            else
                                            if (result < 0)
                                            {
                                                Close();
                                            }
                                        }
                                    }

                                    #region Fixing (retries) 349 errors for Serbian fiscals.

                                    // Dodat pokusaj ponovne fiskalizacije u slucaju greske 349 koja se desava na Serbian fiskalnim.
                                }
                                while (retry);

                                #endregion

                            }
                            else
                            {
                                // Cancelled dialog: the packages added at the start are removed
                                // and both displays are cleared (40 spaces on the fiscal display).
                                // The steps after this undo the coupon and discount choices made
                                // for this attempt.
                                RemovePackages();

                                unusedBarcodesChecked = false;

                                // ReSharper disable StringLiteralTypo
                                fiscal.Display(new string(' ', 40));
                                secondaryDisplay.Display(
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty);
                                // ReSharper restore StringLiteralTypo

                                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

                                // After the modifiers are reversed, the point items and the coupon
                                // discounts are cleared. Any active super card redeem offer is
                                // deactivated and the bill discount choice is reset, so the next
                                // click starts from a clean selection.
                                Refresh();

                                pointItems = null;

                                pointItemsCouponDiscount.Clear();

                                if (ILoyaltySuperCardRedeemOffer != null)
                                {
                                    ILoyaltySuperCardRedeemOffer.Deactivate(true);
                                }

                                ResetBillDiscountChoice();
                            // The dialog's cashback message is cancelled and the ProfitApp request
                            // is reset to None, replacing the value taken from the dialog above.
                            paids.CancelCashBacMessageInfo(this);

                                profitAppHelper = ProfitAppRequestType.None;
                            }

                            // Re-enables the form for both the paid and the cancelled outcome.
                            Enabled = true;
                        }
                        else
                        {
                            // The deposit call failed, so the modifiers applied before it are
                            // reversed and the error message is shown.
                            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                            Message.Show(this, Strings.List[0], Strings.List[32], error.Message);
                        }
                        // After the deposit attempt the click is finished, whatever the result.
                        return;
                    }
                }
            }
            else
            {
                // Kpos2 path for a positive total. The price comes from Box objects built by
                // receiptsMaster instead of a Draft.
                if (receiptsMaster.Receipt.Total > 0)
                {
                    Deposit deposit = new Deposit();
                    // No Kpos2 card on the receipt: only the first-level discount applies. Its
                    // percentage comes from Discounts.Off on the KposV1 value, or 0 when that
                    // value is 0.
                    if (receiptsMaster.Receipt.Kpos2.Card == null)
                    {
                        decimal v = receiptsMaster.KposV1();
                        decimal off = v == 0 ? 0 : host.Kpos2.Discounts.Off(v);
                        Box box1 = receiptsMaster.Box1(off);
                        box1.Bonus = false;
                        // For a partner stick, the whole box total is paid as one Payment using
                        // the sector partner's id and fiscal setting, with no payment dialog, once
                        // the user confirms. If the user declines, nothing happens.
                        if (receiptsMaster.Receipt.Kpos2.Stick != null && receiptsMaster.Receipt.Kpos2.Stick.Partner)
                        {
                            if (Permit.Show(this, Strings.List[88], Strings.List[370]))
                            {
                                PaymentCollection payments = new PaymentCollection();
                                payments.Add(new Payment(host.User.Point.Sector.Partner.Id, box1.Items.Total, host.User.Point.Sector.Partner.Fiscal));
                                CloseBillKpos2(box1, payments, null);
                                return;
                            }
                        }
                        else
                        {
                            Errors error = fiscal.Deposit(deposit, 0);
                            if (error == null)
                            {
                                fiscal.Display(
                                    String.Format("{0}{1,-10}{2,10}",
                                        Strings.List[118],
                                        (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local),
                                        box1.Items.Total.ToString("N2", Digits.LocalFull)));
                                // This dialog gets the box total directly, an empty Draft with UI
                                // setting 0 for the payment UI generator, and a null payment
                                // implementer. These differ from the factory-built dialog in the
                                // path without a Kpos2 host.
                                Paids paids = new Paids(
                                    host, posTerminal, fiscal, box1.Items.Total, deposit,
                                fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive,
                                GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0),
                                backsReturnedGoods, new PaymentImplemeterNull());

                                // Same buffer and QR reader bracketing as in the path without a
                                // Kpos2 host. The bill is closed only when the dialog returns
                                // payments.
                                buffer = paids;
                                SetReaderQR(true);
                                paids.Start(null);

                                paids.ShowDialog(this);
                                buffer = this;
                                SetReaderQR(false);

                                Refresh();
                                if (paids.Result != null)
                                {
                                    CloseBillKpos2(box1, paids.Result, null);
                                    return;
                                }
                            }
                            else
                            {
                                Message.Show(this, Strings.List[0], Strings.List[32], error.Message);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Card on the receipt: the cashier is asked whether to use the card bonus,
                        // and the KposV1 total is shown in the question. Declining leads to the
                        // plain Box() payment in the else branch.
                        decimal total1 = receiptsMaster.KposV1();
                        if (Permit.Show(
                            this,
                            Strings.List[260],
                            Strings.List[261] + total1.ToString("N2", Digits.LocalFull)))
                        {
                            Refresh();
                    
                            // The wait window stays open during the card lookup. It is closed
                            // right after the lookup, and again in the catch when anything in the
                            // try throws.
                            Wait wait = Wait.Show(Strings.List[258]);
                            try
                            {
                                decimal total0 = 0;
                                // The card lookup takes the sector unit Ptr and the receipt card's
                                // Ptr. It returns the card and writes an amount into total0, which
                                // is used below.
                                Albeno.Pos.Kpos2.Card card = host.Kpos2.Card(host.User.Point.Sector.Unit.Ptr, null, receiptsMaster.Receipt.Kpos2.Card.Ptr, ref total0);
                                wait.Close();
                                decimal off = total1 == 0 ? 0 : host.Kpos2.Discounts.Off(total1);
                                Box box1 = receiptsMaster.Box1(off);
                                box1.Bonus = false;


                                // v2 is the base for the card credit: total0 alone, or total0 plus
                                // total1 when Kpos2 is Wide. x is the Discounts2 percentage for
                                // v2, and credit is v2 times x percent, rounded to cents. For
                                // example, v2 = 1000 and x = 5 give credit = 50.00.
                                decimal v1 = receiptsMaster.KposVOff();
                                decimal v2 = host.Kpos2.Wide ? total0 + total1 : total0;
                                decimal x = v2 == 0 ? 0 : host.Kpos2.Discounts2.Off(v2);
                                decimal credit = x == 0 ? 0 : decimal.Round(v2 * (x / 100), 2);
                                // r is the discount percent on v1 that uses up the credit, floored
                                // to cents. With credit 50 and v1 800, d is 6.25 and r stays 6.25.
                                // With d = 6.2567, Round gives 6.26, which is above d, so r drops
                                // to 6.25.
                                decimal d = 100 * (credit / v1);
                                decimal r = decimal.Round(d, 2);
                                if (r > d)
                                {
                                    r -= (decimal)0.01;
                                }

                                // r is then limited to the range 0 to host.Kpos2.Off before boxes
                                // are built.
                                if (r < 0.00m)
                                {
                                    r = 0.00m;
                                }

                                if (r > host.Kpos2.Off)
                                {
                                    r = host.Kpos2.Off;
                                }

                                Box box2;
                                // Box2 is rebuilt with r lowered by 0.01 each time until its Off2
                                // amount is no more than credit. This corrects cases where
                                // rounding inside Box2 gives slightly more than the credit.
                                while (true)
                                {
                                    box2 = receiptsMaster.Box2(r, host.Kpos2.Off);
                                    if (box2.Off2 <= credit)
                                    {
                                        break;
                                    }

                                    r -= (decimal)0.01;
                                    if (r < 0.00m)
                                    {
                                        r = 0.00m;
                                    }
                                }

                                // The bonus box records total1 and Bonus1, the part of v2 matching
                                // the credit actually used. For example, Off2 48, credit 50 and v2
                                // 1000 give Bonus1 = 960.00. Bonus1 is 0 when credit is 0.
                                box2.Bonus = true;
                                box2.Bonus0 = total1;
                                box2.Bonus1 = decimal.Round(credit == 0 ? 0 : (box2.Off2 / credit) * v2, 2);

                                Errors error = fiscal.Deposit(deposit, 0);
                                if (error == null)
                                {
                                    PaymentCollection payments = null;
                                    // The option dialog shows both choices: Yes pays box2 with the
                                    // card bonus, No pays box1 with the first-level discount only,
                                    // and Cancel does nothing. payments stays null unless a
                                    // payment is collected.
                                    KposOption option = new KposOption(total1, box1.Off, box1.Off1, box2.Off2, box1.Total + box1.Off, box1.Items.Total, box2.Items.Total);
                                    switch (option.ShowDialog(this))
                                    {
                                        case System.Windows.Forms.DialogResult.Cancel:
                                            break;
                                        case System.Windows.Forms.DialogResult.Yes:
                                            // A partner stick pays box2's total as one partner
                                            // Payment after confirmation. Otherwise the payment
                                            // dialog is shown for box2's total.
                                            if (receiptsMaster.Receipt.Kpos2.Stick != null && receiptsMaster.Receipt.Kpos2.Stick.Partner)
                                            {
                                                if (Permit.Show(this, Strings.List[88], Strings.List[370]))
                                                {
                                                    payments = new PaymentCollection();
                                                    payments.Add(new Payment(host.User.Point.Sector.Partner.Id, box2.Items.Total, host.User.Point.Sector.Partner.Fiscal));
                                                }
                                            }
                                            else
                                            {
                                                fiscal.Display(
                                                    String.Format("{0}{1,-10}{2,10}",
                                                        Strings.List[118],
                                                        (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local),
                                                        box2.Items.Total.ToString("N2", Digits.LocalFull)));
                                                Paids paids = new Paids(
                                                    host, posTerminal, fiscal, box2.Items.Total, deposit,
                                                fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive,
                                                GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0),
                                                backsReturnedGoods, new PaymentImplemeterNull());
                                                buffer = paids;
                                                paids.Start(null);

                                                SetReaderQR(true);
                                                paids.ShowDialog(this);
                                                buffer = this;
                                                SetReaderQR(false);

                                                payments = paids.Result;
                                                Refresh();
                                            }
                                            // Bill text is added only when a bonus amount was
                                            // applied. It lists the card number, id, name, the
                                            // address when present, the base v2, the percent x
                                            // with the credit, and the Off2 amount used. Without a
                                            // bonus, info stays null.
                                            if (payments != null)
                                            {
                                                StringCollection info = null;
                                                if (box2.Off2 > 0)
                                                {
                                                    info = new StringCollection();
                                                    info.Add(Strings.List[185]);
                                                    info.Add(Strings.List[281]);
                                                    info.Add(String.Empty);
                                                    info.Add(String.Empty);
                                                    info.Add(String.Empty);
                                                    info.Add(Strings.List[186]);
                                                    info.Add(Strings.List[283]);
                                                    info.Add(Strings.List[185]);
                                                    info.Add(String.Format("{0,-16}{1,14}", Strings.List[280], card.Number));
                                                    info.Add(String.Format("{0,-16}{1,14}", Strings.List[276], card.Id));
                                                    info.Add(card.Name);
                                                    if (card.Address != null && card.Address.Length > 0)
                                                    {
                                                        info.Add(card.Address);
                                                    }
                                                    info.Add(String.Empty);
                                                    info.Add(Strings.List[186]);
                                                    info.Add(Strings.List[283]);
                                                    info.Add(Strings.List[185]);
                                                    info.Add(String.Format("{0,-16}{1,14}", Strings.List[277], v2.ToString("N2", Digits.LocalFull)));
                                                    info.Add(String.Format("{0,-10}{1,-6}{2,14}", Strings.List[278], x.ToString("N2", Digits.LocalFull) + "%", credit.ToString("N2", Digits.LocalFull)));
                                                    info.Add(String.Format("{0,-16}{1,14}", Strings.List[282], box2.Off2.ToString("N2", Digits.LocalFull)));
                                                    info.Add(Strings.List[185]);
                                                }
                                                CloseBillKpos2(box2, payments, info);
                                            }
                                            break;
                                        // The No choice repeats the partner-or-dialog collection
                                        // for box1's total, then closes with no extra bill text.
                                        case System.Windows.Forms.DialogResult.No:
                                            if (receiptsMaster.Receipt.Kpos2.Stick != null && receiptsMaster.Receipt.Kpos2.Stick.Partner)
                                            {
                                                if (Permit.Show(this, Strings.List[88], Strings.List[370]))
                                                {
                                                    payments = new PaymentCollection();
                                                    payments.Add(new Payment(host.User.Point.Sector.Partner.Id, box1.Items.Total, host.User.Point.Sector.Partner.Fiscal));
                                                }
                                            }
                                            else
                                            {
                                                fiscal.Display(
                                                    String.Format("{0}{1,-10}{2,10}",
                                                        Strings.List[118],
                                                        (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local),
                                                        box1.Items.Total.ToString("N2", Digits.LocalFull)));
                                                Paids paids = new Paids(
                                                    host, posTerminal, fiscal, box1.Items.Total, deposit,
                                                fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive,
                                                GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0),
                                                backsReturnedGoods, new PaymentImplemeterNull());

                                                buffer = paids;
                                                SetReaderQR(true);
                                                paids.Start(null);
                                                paids.ShowDialog(this);
                                                buffer = this;
                                                SetReaderQR(false);

                                                payments = paids.Result;
                                                Refresh();
                                            }
                                            if (payments != null)
                                            {
                                                CloseBillKpos2(box1, payments, null);
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    // A deposit failure on the card path shows the message. No
                                    // payment is taken and the method returns below.
                                    Message.Show(this, Strings.List[0], Strings.List[32], error.Message);
                                }
                            }
                            catch (Exception ex)
                            {
                                wait.Close();
                                Message.Show(this, Strings.List[0], Strings.List[163], ex.Message);
                            }
                            return;
                        }
                        else
                        {
                            // The card bonus was declined: the plain Box is marked as a bonus box
                            // with total1 as Bonus0. It is paid through the standard dialog after
                            // a successful deposit.
                            Box box1 = receiptsMaster.Box();
                            box1.Bonus = true;
                            box1.Bonus0 = total1;
                            Errors error = fiscal.Deposit(deposit, 0);
                            if (error != null)
                            {
                                Message.Show(this, Strings.List[0], Strings.List[32], error.Message);
                                return;
                            }

                            fiscal.Display(
                                    String.Format("{0}{1,-10}{2,10}",
                                        Strings.List[118],
                                        (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local),
                                        box1.Items.Total.ToString("N2", Digits.LocalFull)));
                            Paids paids = new Paids(
                                host, posTerminal, fiscal, box1.Items.Total, deposit,
                            fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive,
                            GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0),
                            backsReturnedGoods, new PaymentImplemeterNull());

                            buffer = paids;
                            SetReaderQR(true);
                            paids.Start(null);
                            paids.ShowDialog(this);
                            buffer = this;
                            SetReaderQR(false);

                            Refresh();
                            if (paids.Result != null)
                            {
                                CloseBillKpos2(box1, paids.Result, null);
                                return;
                            }
                        }
                    }
                }
                else if (receiptsMaster.Receipt.Items.Count > 0)
                {
                    // && binds tighter than ||, so this passes in two cases. A user with right 18
                    // passes after confirming the prompt; a user without it passes when
                    // RightsUser(18, ...) returns non-zero.
                    if (((bool)host.User.Rights[18] == true) && Permit.Show(this, Strings.List[88], Strings.List[89]) || ((bool)host.User.Rights[18] == false) && RightsUser(18, Strings.List[194]) != 0)
                    {
                        Draft draft = receiptsMaster.Draft();
                        // A zero-total draft for a partner stick is not sent. An info message is
                        // shown and the controls are reset.
                        if (draft.Items.Total == 0 && receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Stick != null && receiptsMaster.Receipt.Kpos2.Stick.Partner)
                        {
                            Info.Show(this, Strings.List[0], Strings.List[561], 37);
                            ResetControls();
                            return;
                        }
                        // The zero-total draft goes to the host. On success it is handed to
                        // OnDraft and the controls are reset. Otherwise the error's Ptr is used as
                        // the index of the message text.
                        Errors error = host.Draft(draft, false, trainingMode == TrainingModeFiscalType.TrainingLite, null);
                        if (error == null)
                        {
                            OnDraft(draft);
                            ResetControls();
                            return;
                        }
                        Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[error.Ptr]);
                    }
                }
            }
        }
    }
}
