/*
 * Handles cash payment and related control events on the main register form. When cash is entered,
 * the receipt becomes a draft with a single cash payment. The draft is checked through ModifyDraft
 * and the payment method's back limit, offered loyalty vouchers, and closed through CloseBill; the
 * result code decides whether controls reset, the draft resets or the form closes. Resetting the
 * cash panel undoes receipt modifiers, point-item, coupon and discount state. Other handlers
 * follow fiscal device events and group selection, and CheckCheckoutScaleSetup probes the checkout
 * scale.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Ixnenor.Cs300.Core;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;

using LogSource = Albeno.Pos.ILogOnPosType;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        private void cashMaster_EditsEnter(object sender, EventArgs e)
        {
            // Nothing happens unless the receipt total is positive. Each failed check shows a
            // message and returns before CloseBill, so a rejected payment never reaches bill
            // closing.
            if (this.receiptsMaster.Receipt.Total > 0)
            {
                decimal paidValue = this.cashMaster.Total;
                // The entered cash amount must pass Paids.PaidHeader against the fiscal device's
                // paid header before any draft is built.
                if (!Paids.PaidHeader(paidValue, this.fiscal.PaidHeader))
                {
                    Message.Show(this, Strings.List[0], Strings.List[331], null);
                    return;
                }

                Draft draft = this.receiptsMaster.Draft();

                // When the cash payment method is loyalty conditioned and no receipt modifier is
                // active, payment is refused.
                if (this.host.User.Point.Sector.Cashs.LoyaltyConditioned && !this.receiptModifiersManager.IsActive)
                {
                    Message.Show(this, Strings.List[0], Strings.List[518], Strings.List[517]);
                    return;
                }

                // Any payments already on the draft are replaced by one cash payment for the whole
                // entered amount, keyed by the cash payment method id.
                draft.Payments = new PaymentCollection();
                draft.Payments.Add(new Payment(this.host.User.Point.Sector.Cashs.Id, this.cashMaster.Total, PaymentType.Cash));
                Errors errors = this.ModifyDraft(draft, BillClosingType.Normal);

                if (errors != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                    return;
                }

                // The same cash id selects the payment method whose back limit is checked against
                // the entered amount and the draft's item total.
                PaymentMethod paymentMethod = this.host.User.Point.Sector.PaymentMethods[this.host.User.Point.Sector.Cashs.Id];
                IPaymentMethodBackLimitControl paymentMethodBackLimitControl = new PaymentMethodBackLimitControl(paymentMethod);
                if (paymentMethodBackLimitControl.Failed(paidValue, draft.Items.Total))
                {
                    string msg = paymentMethodBackLimitControl.Msg;
                    string msgHeader = paymentMethodBackLimitControl.MsgHeader;

                    Message.Show(this, Strings.List[2], msgHeader, msg);
                    return;
                }

                logOnPos.ActionLog("[INFO] [UNETA GOTOVINA/PRIMLJENI NOVAC]", 32, LogSource.MLP_CASH_AMOUNT_IN);

                // Coupon messages and voucher issuing run before GiftFree is set and the bill is
                // closed.
                this.AskForLoyaltyVoucherIssue(draft);

                Errors closureErrors = null;
                bool error = false;
                draft.GiftFree = this.FreeGift();

                // CloseBill returns 0 on success. Any other code is shown as the message at its
                // absolute value, so -12 and 12 both show Strings.List[12].
                int code = this.CloseBill(draft, true, false, ref error, ref closureErrors);
                if (code == 0)
                {
                    this.OnDraft(draft);
                    this.OnSetTransaction(draft);
                    this.ResetControls();
                    return;
                }

                Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[code < 0 ? -code : code] + (closureErrors != null ? "\n" + closureErrors.Message : string.Empty));
                // Negative codes are also logged with the draft and, unless error was set, close
                // the form.
                if (code < 0)
                    this.Logs(draft, "ptr-05");
                // Code 349 also asks for confirmation and resets the controls when it is granted.
                if (code == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                    this.ResetControls();
                // When CloseBill set error, the draft is reset and the form stays open even for a
                // negative code.
                if (error)
                    this.OnDraftReset();
                else if (code < 0)
                    this.Close();
            }
        }

        /// <summary>
        /// Shows each coupon message, except that in SCO mode the loop stops before showing any.
        /// Display messages follow. If the draft carries voucher issue text, the drawer is opened
        /// and vouchers are read one at a time.
        /// </summary>
        private void AskForLoyaltyVoucherIssue(Draft draft)
        {
            foreach (string msg in draft.ShowCouponMessages)
            {
                if (Albeno.Pos.SCO.Configuration.JE_SCO) break;
                Message.Show(this, Strings.List[489], msg, null);
            }

            this.DisplayMessages(draft.DisplayMessages);

            if (draft.VoucherIssueText != null)
            {
                this.fiscal.Drawer();

                // The body runs at least once; it repeats only while the draft allows multiple
                // vouchers and the user confirms each extra one.
                for (bool more = true; more; more = draft.MultipleVouchers && Permit.Show(this, Strings.List[429], Strings.List[468]))
                    this.AddVoucher(draft);
            }
        }

        /// <summary>
        /// Reads a masked voucher text of 0 to 28 characters, validated by
        /// LoyaltyVoucherTextValidator, and adds the parsed voucher to the draft's issued vouchers.
        /// </summary>
        private void AddVoucher(Draft draft)
        {
            TextDialog textDialog = new TextDialog(Strings.List[430], Strings.List[429]);
            textDialog.Message = draft.VoucherIssueText;
            textDialog.ShowKeyboard = false;
            textDialog.Password = true;
            textDialog.SetInputLengthRange(0, 28);
            textDialog.Validator = new LoyaltyVoucherTextValidator();
            textDialog.ValidationFailureMessage = new ValidationFailureMessage();
            textDialog.ValidationFailureMessage.Header = Strings.List[2];
            textDialog.ValidationFailureMessage.Message = Strings.List[422];
            // buffer points at the dialog only while it is shown modally, and is set back to this
            // form after ShowDialog returns.
            this.buffer = textDialog;
            textDialog.ShowDialog(this);
            this.buffer = this;
            if (textDialog.DialogResult == DialogResult.OK)
            {
                try
                {
                    // The parser is chosen from the entered text. A parse failure is only logged
                    // as a warning, so that voucher is dropped and bill closing goes on.
                    draft.IssuedVouchers.Add(LoyaltyVoucherParserFactory.Create(textDialog.DialogText).Parse(textDialog.DialogText));
                }
                catch (LoyaltyVoucherParserException ex)
                {
                    Logger.Log.Warn("Loyalty voucher parsing error.", ex);
                }
            }
        }

        /// <summary>
        /// Logs the cancel only for a receipt with a positive total, then restores entry state: Ptr
        /// goes back to 1, the prompt owns digit input, and the group, shortcut and holder controls
        /// are enabled.
        /// </summary>
        private void cashMaster_EditsReset(object sender, EventArgs e)
        {
            if (this.receiptsMaster.Receipt.Total > 0)
                logOnPos.ActionLog("[INFO] [DUGME CANCEL] [C]", 99, LogSource.MLP_CASH_CANCEL_ON_C);
            this.Ptr = 1;
            this.unusedBarcodesChecked = false;
            this.digitsMaster.Owner = this.promptMaster;
            this.groupsMaster.Enabled = this.shortcutsMaster.Enabled = this.holderFirst.Enabled = this.holderSecond.Enabled = true;
            // Reverses receipt modifiers on the current receipt, then clears point items, coupon
            // discounts, any super card redeem offer, the bill discount choice and packages.
            this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
            pointItems = null;

            
            this.pointItemsCouponDiscount.Clear();
            if (this.ILoyaltySuperCardRedeemOffer != null)
            {
                this.ILoyaltySuperCardRedeemOffer.Deactivate(true);
            }
            
            this.ResetBillDiscountChoice();
            this.RemovePackages();
        }

        /// <summary>
        /// e.Cancel is only cleared here, when the user confirms; otherwise the value set by the
        /// raiser is kept.
        /// </summary>
        private void Fiscal_LoopEvent(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Permit.Show(this, Strings.List[333], Strings.List[84]))
                e.Cancel = false;
            this.Refresh();
        }

        private void Fiscal_WaitChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The wait picture is visible exactly while e.Cancel is true; Refresh repaints at
            // once.
            this.pictureWait.Visible = e.Cancel;
            this.Refresh();
        }

        private void groupsMaster_CurrentChanged(object sender, EventArgs e)
        {
            // A current index of -1 clears the shortcut list. The prompt is reset unless a weight
            // multiply is in use.
            this.shortcutsMaster.List = this.groupsMaster.Current != -1 ? this.groupsMaster.List[this.groupsMaster.Current].Shortcuts : null;
            if (!this.promptMaster.WeightMultiplyUsed)
                this.promptMaster.OnReset();
        }

        private void groupsMaster_Mastered(object sender, EventArgs e)
        {
            this.shortcutsMaster.Master = false;
        }

        /// <summary>
        /// Proverava da li je Checkout Scale dostupan i spreman za upotrebu ukoliko
        /// je aktuelni pos point podesen tako da ispituje Checkout Scale.
        /// </summary>
        /// <returns><c>true</c>ukoliko je Checkout Scale podesen i spreman za ispitivanje ostalih CS uredjaja, odnosno, ukoliko je pos point podesen da ga ne ispituje; u suprotnom <c>false</c>.</returns>
        private bool CheckCheckoutScaleSetup()
        {
            // With CheckoutScaleCheck off, the method returns true without touching the scale.
            if (this.host.User.Point.CheckoutScaleCheck)
            {
                // Ukoliko nije moguce pristupiti bizerbi, prikazuje se Message.
                if (this.checkoutScale == null)
                {
                    // With no scale object, both the header and the result follow
                    // CheckoutScaleCheckAllowWithout.
                    string messageHeader = host.User.Point.CheckoutScaleCheckAllowWithout ? Strings.List[2] : Strings.List[0];
                    Message.Show(this, messageHeader, Strings.List[408], null, textInputStart.Location);
                    return host.User.Point.CheckoutScaleCheckAllowWithout;
                }

                // Only a timeout fails the check; a ScaleException is swallowed, so the method
                // then returns true.
                try
                {
                    // Ukoliko moze da se izvrsi GetLastError(), onda se Checkout Scale nalazi u stanju pripravnosti
                    this.checkoutScale.GetLastError();
                }
                catch (Albeno.Ixnenor.Cs300.Core.TimeoutException)
                {
                    if (this.host.User.Point.CheckoutScaleCheckAllowWithout)
                    {
                        if (!Permit.Show(this, Strings.List[408], Strings.List[420], textInputStart.Location))
                        {
                            // Ukoliko korisnik ne zeli da omoguci rad na POS-u, zatvara se trenutni POS point
                            this.Close();
                            return false;
                        }
                        return true;
                    }

                    // When work without the scale is not allowed, the session ends only if the
                    // user confirms, but the form closes either way.
                    if (Permit.Show(this, Strings.List[408], Strings.List[407], textInputStart.Location))
                        this.EndSession();

                    // Ukoliko cekanje na bizerbu nije dovelo ni do kakvog rezultata, zatvara se trenutni POS point
                    this.Close();
                    return false;
                }
                catch (Albeno.Ixnenor.Cs300.Core.ScaleException)
                {
                }
            }

            return true;
        }
    }
}
