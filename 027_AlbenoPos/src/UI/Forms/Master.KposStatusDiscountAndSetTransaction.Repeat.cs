/*
 * Handles four Master form actions: a card status lookup that turns the returned savings into a
 * discount and prints it as a non-fiscal slip, a manual discount applied to the selected item or
 * to the whole receipt, the loyalty steps run when a transaction is set, and a direct card
 * payment. The card lookup asks for a card track in a dialog unless the receipt already holds a
 * card, and shows a wait box around the remote call. OnSetTransaction either prints a loyalty
 * points slip or passes the draft to the loyalty validator. OnSetTransactionCardOnline returns the
 * point lines for the caller to print instead of printing them itself.
 */
using System;
using Albeno.Pos.Discounts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.UI.Forms
{
    partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension,
        IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    { 
        public void buttonKposStatus_Clicked(object sender, System.EventArgs e)
        {
            // When host.Kpos2 is null the handler does nothing at all.
            if (host.Kpos2 != null)
            {
                Albeno.Pos.Kpos2.Card card = null;
                decimal savings = 0;
                Wait wait = null;
                // Starts at the current time so it has a value even when the call fails; it is set
                // again right after each lookup returns.
                DateTime when = DateTime.Now;
                try
                {
                    // With no card on the receipt yet, the user enters a track in a dialog, and
                    // cancelling returns before any wait box is shown; otherwise the stored card
                    // Ptr is sent with a null track.
                    if (receiptsMaster.Receipt.Kpos2 == null || receiptsMaster.Receipt.Kpos2.Card == null)
                    {
                        KposCard view = new KposCard();
                        if (DialogResult.OK != view.ShowDialog(this))
                        {
                            return;
                        }
                        // Repaints the form after the dialog closes and before the wait box
                        // appears.
                        Refresh();
                        wait = Wait.Show(Strings.List[258]);
                        // savings is passed by ref and filled by the lookup; 0 is sent as the card
                        // pointer because no card is known yet.
                        card = this.host.Kpos2.Card(this.host.User.Point.Sector.Unit.Ptr, view.Track, 0, ref savings);
                        when = DateTime.Now;
                    }
                    else
                    {
                        wait = Wait.Show(Strings.List[258]);
                        card = this.host.Kpos2.Card(this.host.User.Point.Sector.Unit.Ptr, null, receiptsMaster.Receipt.Kpos2.Card.Ptr, ref savings);
                        when = DateTime.Now;
                    }
                }
                catch (Exception ex)
                {
                    // On failure card stays null, so after the message nothing more is shown or
                    // printed.
                    if (wait != null) wait.Hide();
                    Message.Show(this, Strings.List[0], Strings.List[163], ex.Message);
                }
                // Runs after both success and failure, so the wait box is closed on both paths.
                if (wait != null) wait.Close();
                this.Refresh();

                if (card != null)
                {
                    var total = savings;
                    // Zero savings skips the percent lookup, and a zero percent then gives a zero
                    // amount.
                    var percent = total == 0 ? 0 : host.Kpos2.Discounts2.Off(total);
                    // The amount is total times percent over 100, rounded to 2 places: total
                    // 1250.00 at 5 percent gives 62.50.
                    var amount = percent == 0 ? 0 : Math.Round(total * (percent / 100), 2);
                    // The slip is printed only when the user answers Yes in the second dialog.
                    if (DialogResult.Yes == new KposCard2(when, card, total, percent, amount).ShowDialog(this))
                    {
                        var receipt = new System.Collections.Specialized.StringCollection();
                        receipt.Add(string.Empty); // prazan red
                        receipt.Add(Strings.List[185]);
                        receipt.Add(Strings.List[275]);
                        receipt.Add(string.Empty);
                        // Each label is left-aligned in 16 columns and each value is right-aligned
                        // in 14, so these lines are 30 characters wide.
                        receipt.Add(string.Format("{0,-16}{1,14}", Strings.List[280], card.Number)); // Br. kartice
                        receipt.Add(string.Format("{0,-16}{1,14}", Strings.List[276], card.Id)); // JMB kupca
                        receipt.Add(card.Name); // ime kupca
                        // The address line is added only when the address is non-null and
                        // non-empty.
                        if (card.Address != null && card.Address.Length > 0) receipt.Add(card.Address); // adresa kupca
                        receipt.Add(string.Empty);
                        receipt.Add(string.Format("{0,-16}{1,14}", Strings.List[277], total.ToString("N2", Formats.Digits.LocalFull))); // Iznos artikala
                        // Here the label takes 10 columns and the percent with its % sign takes 6
                        // columns, so the line keeps the same 30-character width.
                        receipt.Add(string.Format("{0,-10}{1,-6}{2,14}", Strings.List[278], (percent.ToString("N2", Formats.Digits.LocalFull) + "%"), amount.ToString("N2", Formats.Digits.LocalFull))); // Popust
                        receipt.Add(Strings.List[185]);

                        // Both header lines are set to empty strings before the slip is printed.
                        this.fiscal.Header(this.fiscal.LinePtr, string.Empty);
                        this.fiscal.Header(this.fiscal.LineUser, string.Empty);

                        var stats = new Albeno.Pos.Devices.ReceiptsStatistics();
                        var fiscalReceipt = this.fiscal.PrintNonFiscalReceipt(stats, receipt);
                        // SkipDocument is called only when the printer returns a receipt object.
                        if (fiscalReceipt != null) this.SkipDocument();
                    }
                }
            }
        }

        private void buttonDiscount_Clicked(object sender, System.EventArgs e)
        {
            // provera prava korisnika

            int right = this.RightsUser(15, Strings.List[142]);
            // A result of zero or below from RightsUser(15, ...) means no dialog opens and the
            // preview is not rebuilt.
            if (right > 0)
            {
                // dialog popusta
                if (this.Ptr == 2 && this.receiptsMaster.Current != -1)
                {
                    var record = this.receiptsMaster.Receipt.Items[this.receiptsMaster.Current].Record;
                    // The item accepts a manual discount only when no forced discount has been
                    // applied, its DiscountBlockType is 0 and its status type is Item; otherwise a
                    // message naming the item is shown.
                    if (this.receiptsMaster.Receipt.Items[this.receiptsMaster.Current].ForcedDiscountApplied == false
                        && record.DiscountBlockType == 0 && ReceiptItemStatusManager.CheckReceiptItemStatusType(receiptsMaster.Receipt.Items[receiptsMaster.Current], ReceiptItemStatusType.Item))
                    {
                        // The dialog starts with the item's current OffUser value.
                        DiscountDialog form = new Albeno.Pos.UI.Forms.DiscountDialog(record.Fiscal.NameItemScreenDisplay, record.OffUser);
                        form.ShowDialog(this);

                        if (form.DialogResult == DialogResult.OK)
                        {
                            // nanos je popust na nivo item

                            receiptsMaster.Off(form.Result);
                        }
                    }
                    else
                    {
                        // artikal je popustno blokiran ili nije dozvoljen popust na nivou artikla

                        Message.Show(this, Strings.List[0], Strings.List[173],
                            record.Fiscal.NameItemScreenDisplay);
                    }
                }
                else
                {
                    // dijalog popusta

                    DiscountDialog form = new Albeno.Pos.UI.Forms.DiscountDialog(Strings.List[143],
                        receiptsMaster.Receipt.OffUser);
                    form.ShowDialog(this);

                    if (form.DialogResult == DialogResult.OK)
                    {
                        // nanos je popust

                        receiptsMaster.Off(form.Result);
                    }
                }

                // The preview is rebuilt after either path, even when the dialog was cancelled.
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
            }
        }

        /// <summary>
        /// The right text is padded on the left to fill the paper width that the left text leaves:
        /// with width 32, a 20-character left part and "5", it adds 11 spaces. fiscal must be a
        /// FiscalBase for the cast, and PadLeft throws when the left part is longer than the paper
        /// width.
        /// </summary>
        private String FormatLine(string left, string right)
        {
            return String.Format("{0}{1}", left, right.PadLeft(((Albeno.Pos.Devices.FiscalBase)fiscal).PaperWidth - left.Length));
        }


        /// <summary>
        /// The fraud scan and the end of shopping are reported first, before any loyalty handling.
        /// </summary>
        private void OnSetTransaction(Draft draft)
        {
            if (this.fraudManagementProxy != null)
            {
                this.fraudManagementProxy.FraudManagementScan(receiptsMaster.Receipt.Items, true);
                this.fraudManagementProxy.FinishShopping();
            }

            // A points slip is built only when non-fiscal receipts are not allowed and the
            // validator already holds a card info response; every other case goes to the validator
            // transaction path below.
            if (!this.Fiscal.FlagNonFiscalReceiptAllowed
                && this.loyaltyCardValidator != null
                && this.loyaltyCardValidator.LoyaltyCardInfoResponse != null)
            {
                // The customer name is cut to 20 characters.
                string customerName = this.loyaltyCardValidator.LoyaltyCardInfoResponse.Customer.Name.Length > 20 ? this.loyaltyCardValidator.LoyaltyCardInfoResponse.Customer.Name.Substring(0, 20) : this.loyaltyCardValidator.LoyaltyCardInfoResponse.Customer.Name;
                string pointsBeforeCurrentTransaction, pointsFromCurrentTransaction, usedPoints, totalPoints;
                pointsBeforeCurrentTransaction = this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.PointsBeforeCurrentTransaction.ToString("N0", Formats.Digits.Local);
                pointsFromCurrentTransaction = this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransaction.ToString("N0", Formats.Digits.Local);
                usedPoints = this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.UsedPoints.ToString("N0", Formats.Digits.Local);
                totalPoints = this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.TotalPoints.ToString("N0", Formats.Digits.Local);
                var receipt = new System.Collections.Specialized.StringCollection();
                var format = "{0}{1}";
                // Each right part is empty, so each line is the label and value followed by spaces
                // up to the paper width.
                receipt.Add(FormatLine(String.Format(format, Strings.List[801], customerName), string.Empty));
                receipt.Add(FormatLine(String.Format(format, Strings.List[802], pointsBeforeCurrentTransaction), string.Empty));
                receipt.Add(FormatLine(String.Format(format, Strings.List[803], pointsFromCurrentTransaction), string.Empty));
                receipt.Add(FormatLine(String.Format(format, Strings.List[804], usedPoints), string.Empty));
                receipt.Add(FormatLine(String.Format(format, Strings.List[805], totalPoints), string.Empty));
               
                // The slip is built in every case but is printed only when the response reports
                // IsOK.
                if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.IsOK)
                {
                    this.fiscal.PrintNonFiscalReceipt(null, receipt);
                }
            }
            else
            {
                // With a loyalty customer identifier, the form is disabled while SetTransaction
                // runs. A true result lets the card form chosen for the sector's loyalty card type
                // handle the closing, and the virtual receipt is sent afterwards.
                if (this.receiptsMaster.LoyaltyCustomerIdentifier != null)
                {
                    this.Enabled = false;
                    if (this.loyaltyCardValidator.SetTransaction(draft, this.ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, this.receiptsMaster.Receipt.BigTotal))
                    {
                        this.cardFormInfo = CardFormFactory.Get(host.User.Point.Sector.LoyaltyCard);
                        this.cardFormInfo.OnCloseCardForm(this, this.loyaltyCardValidator, this.fiscal, this.host, draft);
                    }
                    this.loyaltyCardValidator.DisplayInfoMessage(this);
                    this.Enabled = true;

                    loyaltyCardValidator.VirtualReceipt(draft, host, VReceiptConfiguration, new VReceiptHelper(serverEsir));

                }
                else
                {
                    if (this.ILoyaltySuperCardRedeemOffer != null)
                    {
                        // With no customer identifier, any pending redeem offer is confirmed with
                        // its stored response and a null second argument.
                        this.ILoyaltySuperCardRedeemOffer.OnConfirmRedeemOffer(this.ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, null);
                    }
                }

                if (this.ILoyaltySuperCardRedeemOffer != null)
                {
                    // The redeem offer is deactivated after both sub-branches.
                    this.ILoyaltySuperCardRedeemOffer.Deactivate(false);
                }
            }
        }

        private System.Collections.Generic.IList<string> OnSetTransactionCardOnline(Draft draft)
        {
            // When non-fiscal receipts are allowed, an empty list is returned and no loyalty
            // transaction is sent.
            if (this.Fiscal.FlagNonFiscalReceiptAllowed)
            {
                return new System.Collections.Generic.List<string>();
            }

            System.Collections.Generic.IList<string> receipt = new System.Collections.Generic.List<string>();

            if (this.receiptsMaster.LoyaltyCustomerIdentifier != null)
            {
                this.Enabled = false;
                if (this.loyaltyCardValidator.SetTransaction(draft, this.ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, this.receiptsMaster.Receipt.BigTotal))
                {
                    this.cardFormInfo = CardFormFactory.Get(host.User.Point.Sector.LoyaltyCard);
                    this.cardFormInfo.OnCloseCardForm(this, this.loyaltyCardValidator, this.fiscal, this.host, draft);
                }
                this.loyaltyCardValidator.DisplayInfoMessage(this);
                this.Enabled = true;
            }


            // The header is the labeler text followed by the POS number and the point's Receipt
            // counter minus one: POS 3 with counter 101 gives "[3-100]".
            string head = this.Fiscal.ReceiptNoLabeler() + string.Format("[{0}-{1}]", this.host.PosNumber, this.host.User.Point.Receipt - 1);
            try
            {
                // For the FpFX1300mk printer the point texts are left empty, so only the header
                // and blank lines remain.
                receipt.Add(head + (this.Fiscal is Albeno.Pos.Devices.FpFX1300mk ? string.Empty : string.Format(" {0}+:{1}", Strings.List[775], this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransaction.ToString("N0", Formats.Digits.Local))));
                receipt.Add("");
                receipt.Add(this.Fiscal is Albeno.Pos.Devices.FpFX1300mk ? string.Empty : string.Format("{0}-:{1} {2}:{3}", Strings.List[775], this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.UsedPoints.ToString("N0", Formats.Digits.Local), Strings.List[776], this.loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.TotalPoints.ToString("N0", Formats.Digits.Local)));
                receipt.Add("");
            }
            catch
            {
                // Both the try path and the catch path return four lines, so the caller gets the
                // same line count whether or not the point data could be read.
                receipt = new System.Collections.Generic.List<string>();//we have to clear head that could have been glued
                receipt.Add(head);
                receipt.Add("");
                receipt.Add("");
                receipt.Add("");
            }
            return receipt;
        }


        public void buttonPaymentCardDirect_Clicked(object sender, System.EventArgs e)
        {
            // The payment handler is reused with a null sender and the DirectCards click context.
            buttonPaids_Clicked(null, new ContextEventArgs(ClickContext.DirectCards));
        }
    }
}
