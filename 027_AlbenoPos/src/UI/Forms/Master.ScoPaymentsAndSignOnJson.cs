/*
 * Runs self-checkout (SCO) payments for the current receipt and builds the JSON replies to SCO
 * getStatus, signOn and startTransaction requests. The payment methods share one sequence: if the
 * cover check and Gratis do not take over, receipt modifiers are applied, the fiscal device opens
 * a deposit, a draft is priced through ModifyDraft, unused barcodes are checked, the item count
 * and total go to the fiscal display, and a Paids object is built for the requested tender types.
 * PaymentCombineSCONew and PaymentCombineSCO_AAA then run the Paids screen, price a second draft
 * that carries the collected payments and close the bill. PaymentCardSCO and PaymentChequeSCO
 * instead return the Paids, with any error text in ERROR_SCO. Each JSON handler deserializes the
 * request, queues a log entry with passwords shown as *** to the UI thread, updates the shared
 * transactionCollectionSCO state and returns the serialized reply prefixed by its length and a
 * newline.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Commons;
    using Albeno.Commons.Binary;
    using Albeno.Commons.Threading;
    using Albeno.Devices.Printers;
    using Albeno.Devices.Printers.RawPrinterUtility;
    using Albeno.Fiscal.Common;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.LoyaltyWeb;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UtilityBillPayment;
    using Albeno.SeniorCardAPI;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Deposit = Albeno.Pos.Devices.Deposit;
    using static Albeno.Pos.Search;

    internal partial class Master : Base, IManualBillDiscountPerformer, Albeno.Pos.Discounts.IDiscountReporter, Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Returns string.Empty when the bill closes and nothing else is pending, or when the
        /// receipt total is not positive and no unused barcode flag is set; otherwise it returns
        /// the first message met along the way. paidser is an earlier Paids whose Card entries are
        /// merged into this payment's result.
        /// </summary>
        private string PaymentCombineSCONew(List<PaymentTypeSCO> paymenttype, Paids paidser)
        {
            OnLogger.OnDebugLog("#DEBUG# entering PaymentCombineSCONew method");
            // A zero or negative total skips the whole payment and goes straight to the
            // unused-barcode flag check at the end, so no deposit, draft or modifier change
            // happens.
            if (receiptsMaster.Receipt.Total > 0)
            {
                // The CoverSCO text is kept for the end. With Sector.Cover on, a non-empty result
                // skips the payment and is returned. With Cover off the payment still runs, and a
                // non-empty result is returned afterwards if no earlier return fires.
                string result = CoverSCO();
                OnLogger.OnDebugLog("#DEBUG# CoverSCO method with result : " + result);
                if (!host.User.Point.Sector.Cover || result.Length == 0)
                {
                    // Gratis() is called only when the sector has a Gratis setting; when it
                    // returns true the normal payment path is skipped and only the cover and
                    // barcode checks below remain.
                    if ((host.User.Point.Sector.Gratis == null) || !Gratis())
                    {
                        // Receipt modifiers are applied before any draft is built. The deposit
                        // failure, failed draft check, payment setup error, failed close and
                        // cancelled payment paths reverse them.
                        receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);
                        // resultLoyalty is empty here, so the block below is entered whenever this
                        // point is reached. After a successful close it can be set from the
                        // loyalty validator's GUI message and returned.
                        string resultLoyalty = string.Empty;
                        OnLogger.OnDebugLog("#DEBUG# receiptModifiersManager.ModifyReceipt finished");
                        if (resultLoyalty.Length == 0)
                        {
                            Deposit deposit = new Deposit();

                            // The fiscal device is asked to open a deposit with a zero amount. A
                            // null Errors means success; any other value reverses the receipt
                            // modifiers and its Message is returned in the else branch further
                            // down.
                            Errors pointErrorsOpenDeposit = this.fiscal.Deposit(deposit, 0);

                            OnLogger.OnDebugLog("#DEBUG# fiscal.Deposit method finished. Result >> " + (pointErrorsOpenDeposit == null ? "no error" : pointErrorsOpenDeposit.Message));

                            if (pointErrorsOpenDeposit == null)
                            {
                                // The pre-draft is priced before any tender is collected, so
                                // pricing errors stop the payment before the customer sees the
                                // payment screen. The total that is displayed and passed to Paids
                                // is taken from this priced draft.
                                Draft preDraft = this.receiptsMaster.Draft();
                                Errors checkPrice = this.ModifyDraft(preDraft, BillClosingType.Normal);

                                OnLogger.OnDebugLog("#DEBUG# ModifyDraft method finished. Result >> " + (checkPrice == null ? "no error" : Strings.List[894] + ": " + checkPrice.Message));

                                if (checkPrice != null)
                                {
                                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                    // A Ptr of 207 is returned as the plain message with the
                                    // #MSG207# marker appended; any other code is returned as
                                    // Strings.List[894], a colon and the message. The same split
                                    // is used after the second ModifyDraft and in the other
                                    // payment methods.
                                    if (checkPrice.Ptr != 207) return Strings.List[894] + ": " + checkPrice.Message;
                                    return checkPrice.Message + "#MSG207#";
                                }

                                // A failed unused-barcode check clears unusedBarcodesChecked and
                                // ends the payment with Strings.List[547] before anything is shown
                                // on the fiscal display.
                                if (!this.CheckUnusedBarcodesSCO(preDraft))
                                {
                                    this.unusedBarcodesChecked = false;
                                    OnLogger.OnDebugLog("#DEBUG# After CheckUnusedBarcodesSCO method result is FALSE with message >> " + Strings.List[547]);
                                    return Strings.List[547];
                                }
                                // The display line is Strings.List[118] followed by the live item
                                // count left-aligned in ten characters and the total right-aligned
                                // in ten characters with two decimals. For example, with 5 items
                                // of which 2 are deleted and a total of 125.5, the count field
                                // shows 3 and the total field shows 125.50 in the number format of
                                // Digits.LocalFull.
                                this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                                OnLogger.OnDebugLog(string.Format("#DEBUG# Calling Paids for finalizing payments... preDraft.Items.Total :{0} ... receiptModifiersManager.IsActive = {1}, IS_MANUAL = {2}", preDraft.Items.Total, receiptModifiersManager.IsActive, IS_MANUAL_PERFORM_PAYMENT));
                                // The Paids is built from the priced total, the deposit opened
                                // above, the fiscal border and header, the modifier manager's
                                // active flag, the requested SCO tender types and the manual
                                // payment flag. A non-empty ERROR_SCO means setup failed, so the
                                // modifiers are reversed and that text is returned.
                                Paids paids = new Paids(this.host, this.posTerminal, this.fiscal, preDraft.Items.Total, deposit, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, paymenttype, IS_MANUAL_PERFORM_PAYMENT);

                                if (paids.ERROR_SCO.Length > 0)
                                {
                                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                    return paids.ERROR_SCO;
                                }

                                // buffer points at the Paids only while Start and ShowSco run, and
                                // is set back to this form right after ShowSco returns, before the
                                // form is refreshed.
                                this.buffer = paids;
                                OnLogger.OnDebugLog("#DEBUG# paids.Start(null)");
                                paids.Start(null);
                                OnLogger.OnDebugLog("#DEBUG# paids.ShowSco(this)");
                                paids.ShowSco(this);

                                this.buffer = this;
                                this.Refresh();

                                // Only Card entries from an earlier Paids in paidser are copied
                                // into this payment's result; other tender types are ignored. A
                                // null paidser or a null Result on either side copies nothing.
                                if (paidser != null)
                                {
                                    if (paidser.Result != null && paids.Result != null)
                                    {
                                        OnLogger.OnDebugLog("#DEBUG# paidser != null && paidser.Result != null");
                                        foreach (Payment payment in paidser.Result)
                                        {
                                            if (payment.Fiscal == Albeno.Pos.Devices.PaymentType.Card)
                                            {
                                                OnLogger.OnDebugLog("#DEBUG# paids.Result.Modify(payment)");
                                                paids.Result.Modify(payment);
                                            }
                                        }
                                    }
                                }

                                // A null Result is handled as a payment that produced no tenders.
                                // The else branch blanks the fiscal display with 40 spaces,
                                // reverses the modifiers, clears the point items and coupon
                                // discounts, and resets the bill discount choice. Then control
                                // falls through to the cover and barcode checks, which give the
                                // return value.
                                PaymentCollection payments = paids.Result;

                                OnLogger.OnDebugLog("#DEBUG# PaymentCollection result = paids.Result");
                                if (payments != null)
                                {
                                    // A fresh draft is taken from the receipt rather than reusing
                                    // the pre-draft. It gets the collected payments and is priced
                                    // again, so CloseBill works on a draft that holds both items
                                    // and payments.
                                    Draft draft = this.receiptsMaster.Draft();
                                    draft.Payments = payments;
                                    OnLogger.OnDebugLog("#DEBUG# (result != null)");

                                    Errors errors = this.ModifyDraft(draft, BillClosingType.Normal);

                                    if (errors != null)
                                    {
                                        OnLogger.OnDebugLog("#DEBUG# checkPrice!=null ERROR:" + Strings.List[894] + ": " + errors.Message);
                                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                        if (errors.Ptr != 207) return Strings.List[894] + ": " + errors.Message;
                                        return errors.Message + "#MSG207#";
                                    }

                                    // The loyalty voucher question is asked before CloseBill, so
                                    // the draft passed to the close already carries whatever that
                                    // step adds.
                                    this.AskForLoyaltyVoucherIssue(draft);
                                    Errors error = null;
                                    bool draftReset = false;

                                    OnLogger.OnDebugLog("#DEBUG# CloseBill enter");
                                    // CloseBill returns 0 on success and a signed code otherwise.
                                    // draftReset and error are filled through the ref parameters
                                    // and decide the cleanup in the failure branch.
                                    int ptr = this.CloseBill(draft, true, false, ref draftReset, ref error);

                                    OnLogger.OnDebugLog(string.Format("#DEBUG# CloseBill leave ... result = {0}, error = {1}", ptr, error == null ? "NULL" : error.Message));

                                    // On success the closed draft is handed to OnDraft before
                                    // loyalty handling, and ResetControls runs last. A receipt
                                    // with a loyalty customer goes through the card validator;
                                    // without one, the pending redeem offer is confirmed with a
                                    // null second argument.
                                    if (ptr == 0)
                                    {
                                        this.OnDraft(draft);
                                        if (this.receiptsMaster.LoyaltyCustomerIdentifier != null)
                                        {
                                            // SetTransaction decides only whether the card form is
                                            // shown. VirtualReceipt runs for every loyalty
                                            // customer either way, and a non-empty MessageGUI
                                            // afterwards becomes the returned text, prefixed with
                                            // "*".
                                            if (this.loyaltyCardValidator.SetTransaction(draft, this.ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, this.receiptsMaster.Receipt.BigTotal))
                                            {
                                                // The card form handler is chosen by the sector's
                                                // LoyaltyCard setting and is given the validator,
                                                // fiscal device, host and closed draft.
                                                this.cardFormInfo = CardFormFactory.Get(host.User.Point.Sector.LoyaltyCard);
                                                this.cardFormInfo.OnCloseCardForm(this, this.loyaltyCardValidator, this.fiscal, this.host, draft);
                                            }
                                            this.loyaltyCardValidator.VirtualReceipt(draft, this.host, this.VReceiptConfiguration, new VReceiptHelper(this.serverEsir));
                                            if (!string.IsNullOrEmpty(this.loyaltyCardValidator.MessageGUI))
                                            {
                                                resultLoyalty = "*" + this.loyaltyCardValidator.MessageGUI;
                                            }
                                        }
                                        else
                                        {
                                            this.ILoyaltySuperCardRedeemOffer.OnConfirmRedeemOffer(this.ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, null);
                                        }
                                        // The redeem offer is deactivated after a successful close
                                        // whether or not a loyalty customer was set, provided the
                                        // offer object exists.
                                        if (this.ILoyaltySuperCardRedeemOffer != null)
                                        {
                                            this.ILoyaltySuperCardRedeemOffer.Deactivate(false);
                                        }
                                        this.ResetControls();
                                    }
                                    else
                                    {
                                        // Failure cleanup runs in a fixed order: modifiers are
                                        // reversed first, a negative code logs the draft under
                                        // "ptr-03", and code 349 resets the controls. Then a draft
                                        // reset calls OnDraftReset, or, when no reset happened, a
                                        // negative code closes the form.
                                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                        if (ptr < 0)
                                        {
                                            this.Logs(draft, "ptr-03");
                                        }
                                        if (ptr == 349)
                                        {
                                            ResetControls();
                                        }
                                        if (draftReset)
                                        {
                                            this.OnDraftReset();
                                        }
                                        else if (ptr < 0)
                                        {
                                            this.Close();
                                        }
                                        // The message index is the absolute value of the code,
                                        // with the CloseBill error text added on a new line when
                                        // present. For example, ptr = -12 with an error "timeout"
                                        // returns Strings.List[12] + "\ntimeout", and ptr = 12
                                        // with no error returns just Strings.List[12].
                                        return Strings.List[ptr < 0 ? -ptr : ptr] + ((error != null) ? ("\n" + error.Message) : string.Empty);
                                    }
                                }
                                else
                                {
                                    this.unusedBarcodesChecked = false;
                                    this.fiscal.Display(new string(' ', 40));
                                    this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
                                    this.Refresh();
                                    this.pointItems = null;
                                    this.pointItemsCouponDiscount.Clear();
                                    this.ResetBillDiscountChoice();
                                }
                            }
                            else
                            {
                                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                return pointErrorsOpenDeposit.Message;
                            }
                        }
                        if (resultLoyalty.Length > 0)
                        {
                            return resultLoyalty;
                        }
                    }
                }
                if (result.Length > 0)
                {
                    return result;
                }
            }
            // The unused-barcode flag is checked on every path that reaches the end, including a
            // zero total and a successful close with no cover text. It is cleared before the fixed
            // message is returned, so the message comes back only once per setting of the flag.
            if (this.unusedBarcodesChecked)
            {
                this.unusedBarcodesChecked = false;
                return "*Postoje neiskorisceni kuponi.Proverite isecak.";
            }
            return string.Empty;
        }

        /// <summary>
        /// Prepares a card payment without showing the payment screen or closing the bill. The
        /// caller gets the Paids, its Result and any error in ERROR_SCO. Every path that applies
        /// receipt modifiers reverses them before returning: on a pricing error right away, and
        /// otherwise after the deposit branch.
        /// </summary>
        private Paids PaymentCardSCO(List<PaymentTypeSCO> paymenttype, bool ManualEntry)
        {
            // An empty Paids is what the caller gets when the total is not positive or the cover
            // or Gratis checks skip the payment. Only the unused-barcode rule at the end can add
            // an error to it.
            Paids pPaids = new Paids();
            if (receiptsMaster.Receipt.Total > 0)
            {
                string result = CoverSCO();
                if (!host.User.Point.Sector.Cover || result.Length == 0)
                {
                    if ((host.User.Point.Sector.Gratis == null) || !Gratis())
                    {
                        receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);
                        string resultLoyalty = string.Empty;
                        if (resultLoyalty.Length == 0)
                        {
                            Deposit deposit = new Deposit();

                            Errors pointErrorsOpenDeposit = this.fiscal.Deposit(deposit, 0);
                            if (pointErrorsOpenDeposit == null)
                            {
                                Draft preDraft = this.receiptsMaster.Draft();
                                Errors checkPrice = this.ModifyDraft(preDraft, BillClosingType.Normal);
                                // Pricing errors are written into ERROR_SCO using the same 207
                                // split as the string-returning methods, and the modifiers are
                                // reversed before the early return.
                                if (checkPrice != null)
                                {
                                    if (checkPrice.Ptr != 207)
                                        pPaids.ERROR_SCO = Strings.List[894] + ": " + checkPrice.Message;
                                    else
                                        pPaids.ERROR_SCO = checkPrice.Message + "#MSG207#";
                                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                    return pPaids;
                                }

                                // A failed unused-barcode check here only clears the flag and does
                                // not stop the card payment.
                                if (!this.CheckUnusedBarcodesSCO(preDraft))
                                {
                                    this.unusedBarcodesChecked = false;
                                }
                                this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                                // The trailing 0 and the ManualEntry flag select this Paids
                                // constructor. The object is returned to the caller and never
                                // shown here.
                                pPaids = new Paids(this.host, this.posTerminal, this.fiscal, preDraft.Items.Total, deposit, this.fiscal.PaidBorder, this.fiscal.PaidHeader,
                                    this.receiptModifiersManager.IsActive, paymenttype, ManualEntry, 0);

                                // The EFT slip is printed from the new Paids result right after
                                // construction, with 2 passed as the third argument.
                                EftPaymentPrintSlip.Print(pPaids.Result, fiscal, 2);
                            }
                            else
                            {
                                pPaids.ERROR_SCO = "Neuspesno izvrsenje akcije na fiskalnom stampacu";
                            }
                            // The modifiers are reversed here on both the deposit success and
                            // failure paths, so the receipt leaves this method unmodified.
                            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        }
                    }
                }
            }
            // The flag is read as it stands after the barcode check, which clears it only on
            // failure. Its fixed text, starting with "*", is stored only when no earlier error was
            // recorded, so a pricing or fiscal error is never overwritten.
            if (unusedBarcodesChecked && string.IsNullOrEmpty(pPaids.ERROR_SCO))
            {
                pPaids.ERROR_SCO = "*Neiskorisceni popust kuponi";
            }
            return pPaids;
        }

        /// <summary>
        /// Prepares a cheque payment the same way as PaymentCardSCO, passing 301 and the scanned
        /// ean into Paids, and prints no slip. Only a failed deposit reverses the receipt modifiers
        /// here. After a pricing error or a built Paids, they remain applied when the method
        /// returns.
        /// </summary>
        private Paids PaymentChequeSCO(List<PaymentTypeSCO> paymenttype, string ean)
        {
            Paids pPaids = new Paids();
            if (receiptsMaster.Receipt.Total > 0)
            {
                string result = CoverSCO();
                if (!host.User.Point.Sector.Cover || result.Length == 0)
                {
                    if ((host.User.Point.Sector.Gratis == null) || !Gratis())
                    {
                        receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);
                        string resultLoyalty = string.Empty;
                        if (resultLoyalty.Length == 0)
                        {
                            Deposit deposit = new Deposit();

                            Albeno.Pos.Errors pointErrorsOpenDeposit = this.fiscal.Deposit(deposit, 0);
                            if (pointErrorsOpenDeposit == null)
                            {
                                Draft preDraft = this.receiptsMaster.Draft();
                                Errors checkPrice = this.ModifyDraft(preDraft, BillClosingType.Normal);
                                // The pricing error uses the same 207 split as the other methods
                                // and returns without touching the modifiers.
                                if (checkPrice != null)
                                {
                                    if (checkPrice.Ptr != 207)
                                        pPaids.ERROR_SCO = Strings.List[894] + ": " + checkPrice.Message;
                                    else
                                        pPaids.ERROR_SCO = checkPrice.Message + "#MSG207#";
                                    return pPaids;
                                }
                                if (!this.CheckUnusedBarcodesSCO(preDraft))
                                {
                                    this.unusedBarcodesChecked = false;
                                }
                                this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                                // The Paids is built with the constant 301 and the ean in place of
                                // the manual flag. The caller reads its ERROR_SCO and Result.
                                pPaids = new Paids(this.host, this.posTerminal, this.fiscal, preDraft.Items.Total, deposit, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, paymenttype,301,ean);
                            }
                            else
                            {
                                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                pPaids.ERROR_SCO = "Neuspesno izvrsenje akcije na fiskalnom stampacu";
                            }
                        }
                    }
                }
            }
            // The same unused-barcode rule as in PaymentCardSCO applies: the fixed text is stored
            // only when the flag is set and no other error was recorded.
            if (unusedBarcodesChecked && string.IsNullOrEmpty(pPaids.ERROR_SCO))
            {
                pPaids.ERROR_SCO = "*Neiskorisceni popust kuponi";
            }
            return pPaids;
        }

        /// <summary>
        /// Runs the full combined payment like PaymentCombineSCONew but without the positive-total
        /// guard, the merge of earlier card payments, or the loyalty handling after a successful
        /// close. Pricing, barcode and Paids setup errors return without reversing the receipt
        /// modifiers. The deposit, close and no-result paths do reverse them.
        /// </summary>
        private string PaymentCombineSCO_AAA(List<PaymentTypeSCO> paymenttype)
        {
            string result = CoverSCO();
            if (!host.User.Point.Sector.Cover || result.Length == 0)
            {
                if ((host.User.Point.Sector.Gratis == null) || !Gratis())
                {
                    receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);
                    string resultLoyalty = string.Empty;
                    if (resultLoyalty.Length == 0)
                    {
                        Deposit deposit = new Deposit();

                        Errors pointErrorsOpenDeposit = this.fiscal.Deposit(deposit, 0);
                        if (pointErrorsOpenDeposit == null)
                        {
                            Draft preDraft = this.receiptsMaster.Draft();
                            Errors checkPrice = this.ModifyDraft(preDraft, BillClosingType.Normal);
                            if (checkPrice != null)
                            {
                                if (checkPrice.Ptr != 207) return Strings.List[894] + ": " + checkPrice.Message;
                                return checkPrice.Message + "#MSG207#";
                            }
                            if (!this.CheckUnusedBarcodesSCO(preDraft))
                            {
                                this.unusedBarcodesChecked = false;
                                return Strings.List[547];
                            }
                            this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                            // This constructor takes no manual flag and no extra arguments. A
                            // non-empty ERROR_SCO ends the method with that text.
                            Paids paids = new Paids(this.host, this.posTerminal, this.fiscal, preDraft.Items.Total, deposit, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive,paymenttype);
                            if (paids.ERROR_SCO.Length > 0)
                            {
                                return paids.ERROR_SCO;
                            }
                            this.buffer = paids;
                            // As in PaymentCombineSCONew, buffer points at the Paids only while
                            // Start and ShowSco run.
                            paids.Start((Payment)null);
                            paids.ShowSco(this);
                            this.buffer = this;
                            this.Refresh();
                            PaymentCollection payments = paids.Result;
                            if (payments != null)
                            {
                                Draft draft = this.receiptsMaster.Draft();
                                draft.Payments = payments;
                                // The EFT slip is printed from the collected payments before the
                                // second pricing and before CloseBill, so it is printed even when
                                // either of those fails afterwards.
                                EftPaymentPrintSlip.Print(draft.Payments, this.fiscal, 2);
                                Albeno.Pos.Errors errors = this.ModifyDraft(draft, BillClosingType.Normal);
                                if (errors != null)
                                {
                                    if (errors.Ptr != 207) return Strings.List[894] + ": " + errors.Message;
                                    return errors.Message + "#MSG207#";
                                }
                                this.AskForLoyaltyVoucherIssue(draft);
                                Albeno.Pos.Errors error = (Albeno.Pos.Errors)null;
                                bool draftReset = false;
                                // After a successful close only OnDraft and ResetControls run. The
                                // failure branch follows the same order and message rules as
                                // PaymentCombineSCONew.
                                int ptr = this.CloseBill(draft, true, false, ref draftReset, ref error);
                                if (ptr == 0)
                                {
                                    this.OnDraft(draft);
                                    this.ResetControls();
                                }
                                else
                                {
                                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                    if (ptr < 0)
                                        this.Logs(draft, "ptr-03");
                                    if (ptr == 349)
                                        this.ResetControls();
                                    if (draftReset)
                                        this.OnDraftReset();
                                    else if (ptr < 0)
                                        this.Close();
                                    return Strings.List[ptr < 0 ? -ptr : ptr] + (error != null ? "\n" + error.Message : string.Empty);
                                }
                            }
                            else
                            {
                                this.unusedBarcodesChecked = false;
                                this.fiscal.Display(new string(' ', 40));
                                this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
                                this.Refresh();
                                this.pointItems = null;
                                this.pointItemsCouponDiscount.Clear();
                                this.ResetBillDiscountChoice();
                            }
                        }
                        else
                        {
                            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                            return pointErrorsOpenDeposit.Message;
                        }
                    }
                    if (resultLoyalty.Length > 0)
                    {
                        return resultLoyalty;
                    }
                }
            }
            if (result.Length > 0)
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Answers an SCO getStatus request with Result IFC_OK. It reports the loyalty open
        /// transaction, the status held in transactionCollectionSCO and the collection's current
        /// request id.
        /// </summary>
        private string JSON_getstatus(string jsonString)
        {
            // The request's callbacksAllowed value is stored in the shared collection before the
            // reply is built. A request without Data or AuthenticationData throws while the log
            // text is built, before that value is stored.
            getStatus request = JsonConvert.DeserializeObject<getStatus>(jsonString);
            string logText = string.Empty;
            logText += "    GETTING Deserialized back\n\n          getStatus >> \n          user >> " + request.Data.AuthenticationData.user
                + "\n          password >> ***\n          Request >> " + request.Request + "\n";
            // BeginInvoke queues LogMeJSON on the form's UI thread and returns without waiting, so
            // the reply is built and returned while the log entry may still be pending. It needs
            // the form's window handle to exist.
            this.BeginInvoke(new Action<string>(this.LogMeJSON), new object[] { logText });

            transactionCollectionSCO.setcallBacksAllowed(request.Data.callbacksAllowed);

            POSStatusShort posStatus = new POSStatusShort();
            posStatus.customerCardAllowed = true;
            posStatus.finishedTransaction = null;
            posStatus.openTransaction = openTransactionLoyalty;
            posStatus.status = transactionCollectionSCO.PosStatusStatus;
            posStatus.tenderDescriptors = null;

            ResponceGetStatusdata statusData = new ResponceGetStatusdata();
            statusData.POSStatus = posStatus;
            statusData.Result = "IFC_OK";

            // ResponceGetStatus is a field that each call replaces, so it always holds the last
            // reply sent.
            ResponceGetStatus = new Albeno.Pos.SCO.ResponceGetStatus();
            ResponceGetStatus.Data = statusData;
            ResponceGetStatus.RequestID = transactionCollectionSCO.GetRequestID.ToString();
            ResponceGetStatus.Response = "OK";
            ResponceGetStatus.Request = "getStatus";

            string json = JsonConvert.SerializeObject(ResponceGetStatus);
            // The reply is the JSON's character count, a newline and the JSON. For example, a
            // 118-character JSON string is sent as "118\n" followed by it. string.Length counts
            // UTF-16 code units, so for non-ASCII text the prefix can differ from the encoded byte
            // count.
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Identical to JSON_getstatus, including storing callbacksAllowed and the top-level
        /// Response of "OK", except that the data Result is IFC_ERROR_OTHER.
        /// </summary>
        private string JSON_getstatusError(string jsonString)
        {
            getStatus request = JsonConvert.DeserializeObject<getStatus>(jsonString);
            string logText = string.Empty;
            logText += "    GETTING Deserialized back\n\n          getStatus >> \n          user >> " + request.Data.AuthenticationData.user
                + "\n          password >> ***\n          Request >> " + request.Request + "\n";
            this.BeginInvoke(new Action<string>(this.LogMeJSON), new object[] { logText });

            transactionCollectionSCO.setcallBacksAllowed(request.Data.callbacksAllowed);

            POSStatusShort posStatus = new POSStatusShort();
            posStatus.customerCardAllowed = true;
            posStatus.finishedTransaction = null;
            posStatus.openTransaction = openTransactionLoyalty;
            posStatus.status = transactionCollectionSCO.PosStatusStatus;
            posStatus.tenderDescriptors = null;

            ResponceGetStatusdata statusData = new ResponceGetStatusdata();
            statusData.POSStatus = posStatus;
            statusData.Result = "IFC_ERROR_OTHER";

            ResponceGetStatus = new Albeno.Pos.SCO.ResponceGetStatus();
            ResponceGetStatus.Data = statusData;
            ResponceGetStatus.RequestID = transactionCollectionSCO.GetRequestID.ToString();
            ResponceGetStatus.Response = "OK";
            ResponceGetStatus.Request = "getStatus";

            string json = JsonConvert.SerializeObject(ResponceGetStatus);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Answers an SCO signOn request by running LogonSCO. An empty logon message gives IFC_OK
        /// and any text gives IFC_ERROR_OTHER. The same text is placed in the attendant, customer
        /// and general message fields.
        /// </summary>
        private string JSON_signon(string jsonString)
        {
            SignOn request = JsonConvert.DeserializeObject<SignOn>(jsonString);
            string logText = string.Empty;
            logText += "    GETTING Deserialized back\n\n           password >> ***"
                + "\n           user >> " + request.Data.AuthenticationData.user
                + "\n           name >> " + request.Data.name
                + "\n           pass >> ***"
                + "\n           trainingmode >> " + request.Data.trainingMode
                + "\n           request >> " + request.Request;
            this.BeginInvoke(new Action<string>(this.LogMeJSON), new object[] { logText });

            // A non-empty PASSWORD_SCO is used in place of the password sent in the request; the
            // request's password is used only when PASSWORD_SCO is empty.
            string logonMessage = LogonSCO(PASSWORD_SCO.Length > 0 ? PASSWORD_SCO : request.Data.AuthenticationData.password);

            customerInfo attendantInfo = new customerInfo();
            attendantInfo.translatableTextParams = emptystringJSON;
            attendantInfo.untranslatableText = logonMessage;

            customerInfo customerMessage = new customerInfo();
            customerMessage.translatableTextParams = emptystringJSON;
            customerMessage.untranslatableText = logonMessage;

            ErrorDetails errorDetails = new ErrorDetails();
            errorDetails.attendantInfo = attendantInfo;
            errorDetails.custometInfo = customerMessage;
            errorDetails.urgent = true;

            customerInfo message = new customerInfo();
            message.translatableTextParams = emptystringJSON;
            message.untranslatableText = logonMessage;

            // The POS status in this reply is always "OperatorSignedOn", whatever the logon
            // result. The stored status set below can differ from it.
            ResponceAuthenticationData posStatus = new ResponceAuthenticationData();
            posStatus.customerCardAllowed = true;
            posStatus.finishedTransaction = null;
            posStatus.openTransaction = null;
            posStatus.status = "OperatorSignedOn";
            posStatus.tenderDescriptors = null;

            ErrorDetailsData responseData = new ErrorDetailsData();
            responseData.ErrorDetails = errorDetails;
            responseData.Message = message;
            responseData.POSStatus = posStatus;
            responseData.Result = logonMessage.Length == 0 ? "IFC_OK" : "IFC_ERROR_OTHER";

            signOnResponce = new SignOnResponce();
            signOnResponce.Data = responseData;
            signOnResponce.Request = "signOn";

            // The stored status is first set to OperatorSignedOff and moved to TransactionActive
            // only on IFC_OK, so a failed logon leaves it signed off. A successful logon also sets
            // the error-after-Z-report value to IFC_OK.
            transactionCollectionSCO.setposStatusStatus("OperatorSignedOff");
            if (responseData.Result == "IFC_OK")
            {
                transactionCollectionSCO.setposStatusStatus("TransactionActive");
                transactionCollectionSCO.seterrorAfterZreport("IFC_OK");
            }
            // The response data is stored in the shared collection on both success and failure,
            // and signOnResponce keeps the last reply.
            transactionCollectionSCO.setErrorDetailsData(responseData);

            string json = JsonConvert.SerializeObject(signOnResponce);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Answers an SCO startTransaction request by resetting the payment state, building an
        /// empty open transaction and calling InitializeBill. The reply always reports IFC_OK with
        /// texts from Strings.List[87].
        /// </summary>
        private string JSON_starttransaction(string jsonString)
        {
            startTransaction request = JsonConvert.DeserializeObject<startTransaction>(jsonString);
            string logText = string.Empty;
            logText += "      GETTING Deserialized back\n\n               password >> ***"
                + "\n               user >> " + request.Data.AuthenticationData.user
                + "\n               languageId >> " + request.Data.languageId
                + "\n               salesReturn >> " + request.Data.salesReturn.ToString()
                + "\n               request >> " + request.Request;
            this.BeginInvoke(new Action<string>(this.LogMeJSON), new object[] { logText });

            // Amounts left from an earlier transaction are cleared and the stored SCO payment
            // types are set to null before the new transaction is described.
            if (PaymentTypeAmount != null)
            {
                PaymentTypeAmount.Clear();
            }
            transactionCollectionSCO.setPaymentTypeSCO(null);
            // The language id is compared as "en" after ToLower, so "EN" and "En" also switch the
            // table with Strings.Initialize(1). Any other or missing value leaves the current
            // table in place. The switch happens before Strings.List[87] is read, so the reply
            // text comes from the table in use after it.
            if (request.Data.languageId != null && request.Data.languageId.ToLower() == "en")
            {
                Strings.Initialize(1);
            }

            openTransaction transaction = new openTransaction();
            transaction.cancelled = false;
            transaction.change = 0;
            transaction.itemEntries = emptyItemEntryJSON;
            transaction.remainingAmount = 0;
            transaction.tenderEntries = emptyTenderEntryJSON;
            transaction.textEntries = emptyTextEntryJSON;
            transaction.totalWithTax = 0;
            // The transaction id is the POS number, a dash and the user's current receipt number;
            // for example POS 4 and receipt 1532 give "4-1532". Any exception while reading either
            // value gives "0".
            try
            {
                transaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                transaction.transactionId = "0";
            }

            // The status allows adding items, e-top-ups and vouchers and voiding the transaction,
            // but disallows coupons and preparing a payment, and reports TransactionActive.
            openTransactionPOSStatus posStatus = new openTransactionPOSStatus();
            posStatus.addCouponAllowed = false;
            posStatus.addEtopupAllowed = true;
            posStatus.addItemAllowed = true;
            posStatus.addVoucherAllowed = true;
            posStatus.customerCardAllowed = true;
            posStatus.finishedTransaction = null;
            posStatus.openTransaction = transaction;
            posStatus.preparePaymentAllowed = false;
            posStatus.status = "TransactionActive";
            posStatus.tenderDescriptors = null;
            posStatus.unpreparePaymentAllowed = true;
            posStatus.voidTransactionAllowed = true;

            customerInfo attendantInfo = new customerInfo();
            attendantInfo.translatableTextParams = emptystringJSON;
            attendantInfo.untranslatableText = Strings.List[87];

            customerInfo customerMessage = new customerInfo();
            customerMessage.translatableTextParams = emptystringJSON;
            customerMessage.untranslatableText = Strings.List[87];

            ErrorDetails errorDetails = new ErrorDetails();
            errorDetails.attendantInfo = attendantInfo;
            errorDetails.custometInfo = customerMessage;
            errorDetails.urgent = true;

            customerInfo message = new customerInfo();
            message.translatableTextParams = emptystringJSON;
            message.untranslatableText = Strings.List[87];

            openTransactionData responseData = new openTransactionData();
            responseData.ErrorDetails = errorDetails;
            responseData.Message = message;
            responseData.POSStatus = posStatus;
            responseData.Result = "IFC_OK";

            // InitializeBill runs after the reply data is built and before it is serialized, so
            // the reply describes the empty transaction rather than the initialized bill's state.
            InitializeBill();

            startTransactionResponce = new Albeno.Pos.SCO.startTransactionResponce();
            startTransactionResponce.Data = responseData;
            startTransactionResponce.Request = "startTransaction";

            string json = JsonConvert.SerializeObject(startTransactionResponce);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Builds the same startTransaction reply as JSON_starttransaction, with Result
        /// IFC_ERROR_OTHER and without calling InitializeBill. It still clears the payment state
        /// and may switch the string table, and the reported status remains TransactionActive.
        /// </summary>
        private string JSON_starttransactionError(string jsonString)
        {
            startTransaction request = JsonConvert.DeserializeObject<startTransaction>(jsonString);
            string logText = string.Empty;
            logText += "      GETTING Deserialized back\n\n               password >> ***"
                + "\n               user >> " + request.Data.AuthenticationData.user
                + "\n               languageId >> " + request.Data.languageId
                + "\n               salesReturn >> " + request.Data.salesReturn.ToString()
                + "\n               request >> " + request.Request;
            this.BeginInvoke(new Action<string>(this.LogMeJSON), new object[] { logText });

            if (PaymentTypeAmount != null)
            {
                PaymentTypeAmount.Clear();
            }
            transactionCollectionSCO.setPaymentTypeSCO(null);
            if (request.Data.languageId != null && request.Data.languageId.ToLower() == "en")
            {
                Strings.Initialize(1);
            }

            openTransaction transaction = new openTransaction();
            transaction.cancelled = false;
            transaction.change = 0;
            transaction.itemEntries = emptyItemEntryJSON;
            transaction.remainingAmount = 0;
            transaction.tenderEntries = emptyTenderEntryJSON;
            transaction.textEntries = emptyTextEntryJSON;
            transaction.totalWithTax = 0;
            try
            {
                // The same id rule applies here: POS number, a dash and receipt number, or "0" on
                // any exception.
                transaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                transaction.transactionId = "0";
            }

            openTransactionPOSStatus posStatus = new openTransactionPOSStatus();
            posStatus.addCouponAllowed = false;
            posStatus.addEtopupAllowed = true;
            posStatus.addItemAllowed = true;
            posStatus.addVoucherAllowed = true;
            posStatus.customerCardAllowed = true;
            posStatus.finishedTransaction = null;
            posStatus.openTransaction = transaction;
            posStatus.preparePaymentAllowed = false;
            posStatus.status = "TransactionActive";
            posStatus.tenderDescriptors = null;
            posStatus.unpreparePaymentAllowed = true;
            posStatus.voidTransactionAllowed = true;

            customerInfo attendantInfo = new customerInfo();
            attendantInfo.translatableTextParams = emptystringJSON;
            attendantInfo.untranslatableText = Strings.List[87];

            customerInfo customerMessage = new customerInfo();
            customerMessage.translatableTextParams = emptystringJSON;
            customerMessage.untranslatableText = Strings.List[87];

            ErrorDetails errorDetails = new ErrorDetails();
            errorDetails.attendantInfo = attendantInfo;
            errorDetails.custometInfo = customerMessage;
            errorDetails.urgent = true;

            customerInfo message = new customerInfo();
            message.translatableTextParams = emptystringJSON;
            message.untranslatableText = Strings.List[87];

            openTransactionData responseData = new openTransactionData();
            responseData.ErrorDetails = errorDetails;
            responseData.Message = message;
            responseData.POSStatus = posStatus;
            responseData.Result = "IFC_ERROR_OTHER";

            startTransactionResponce = new Albeno.Pos.SCO.startTransactionResponce();
            startTransactionResponce.Data = responseData;
            startTransactionResponce.Request = "startTransaction";

            string json = JsonConvert.SerializeObject(startTransactionResponce);
            // The reply uses the same character-count framing as the other handlers: the JSON
            // length, a newline, then the JSON.
            return json.Length + "\n" + json;
        }
    }
}
