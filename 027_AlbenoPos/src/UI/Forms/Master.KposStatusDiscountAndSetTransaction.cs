/*
 * Handlers on the Master form for a KPOS card status check, manual discounts, and loyalty
 * processing when a transaction is set. The status handler reads a card through host.Kpos2, either
 * from a typed track or from the card already on the receipt, works out a discount percent and
 * amount, and prints a non-fiscal slip if the operator confirms. The discount handler checks user
 * rights, then applies a discount to one item or to the whole document through receiptsMaster.Off.
 * OnSetTransaction and OnSetTransactionCardOnline share the form's loyaltyCardValidator,
 * cardFormInfo and ILoyaltySuperCardRedeemOffer state, and disable the form while the loyalty card
 * form runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos;
using Albeno.Displays;
using Albeno.Pos.Configuration;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.StartLife;
using Albeno.Pos.Discounts;

namespace Albeno.Pos.UI.Forms
{
    partial class Master
    {
        #region KPOS STATUS

        /// <summary>
        /// Runs only when a KPOS host exists. If the receipt has no card, the card is read from a
        /// track typed into a dialog; otherwise it is looked up by the receipt card's Ptr. When the
        /// Card call throws, card stays null, so no status dialog or slip follows.
        /// </summary>
        public void buttonKposStatus_Clicked(object sender, EventArgs e)
        {
            if (host.Kpos2 != null)
            {
                Albeno.Pos.Kpos2.Card card = null;
                // The Card call fills this through ref; it is the amount the discount percent is
                // looked up by.
                decimal off = 0;

                Wait wait = null;

                // Reset to the moment of the read once a call returns, so the status dialog shows
                // when the card was read.
                DateTime time = DateTime.Now;

                try
                {
                    if ((receiptsMaster.Receipt.Kpos2 == null) ||
                        (receiptsMaster.Receipt.Kpos2.Card == null))
                    {
                        // prve kartice zadana rucno, ako nista ne postoji
                        KposCard d = new KposCard();
                        // Cancelling returns before any wait window is shown, so nothing has to be
                        // closed.
                        if (DialogResult.OK != d.ShowDialog(this)) return;

                        Refresh();

                        wait = Wait.Show(Strings.List[258]); // "Ocitavam ..."

                        // Manual read passes the typed track and 0 in the pointer argument.
                        card = host.Kpos2.Card(host.User.Point.Sector.Unit.Ptr, d.Track, 0, ref off);
                        time = DateTime.Now;
                    }
                    else
                    {
                        wait = Wait.Show(Strings.List[258]); // "Ocitavam ..."

                        // Known card: no track, only the Ptr of the card stored on the receipt.
                        card = host.Kpos2.Card(host.User.Point.Sector.Unit.Ptr, null, receiptsMaster.Receipt.Kpos2.Card.Ptr, ref off);
                        time = DateTime.Now;
                    }
                }
                catch (Exception ex)
                {
                    // The wait window is hidden before the error box so it does not sit over it;
                    // it is still closed after the try block.
                    if (wait != null)
                        wait.Hide();

                    Message.Show(this,
                        Strings.List[0], // "Albeno POS", 
                        Strings.List[163], // "Greska u komunikaciji s poslužiteljem!", 
                        ex.Message);
                }

                if (wait != null) wait.Close();

                Refresh();

                if (card != null)
                {
                    // A zero amount skips the lookup. Example: off 1000 with a looked-up percent
                    // of 5 gives image = round(1000 × 0.05, 2) = 50.00.
                    decimal percent =
                        (off == 0) ? 0 : host.Kpos2.Discounts2.Off(off);
                    decimal image =
                        (percent == 0) ? 0 : decimal.Round((off * (percent / 100)), 2);

                    if (DialogResult.Yes ==
                        new KposCard2(time, card, off, percent, image).ShowDialog(this))
                    {

                        StringCollection print = new StringCollection();

                        print.Add(string.Empty);
                        print.Add(Strings.List[185]); // ----------------------------------------
                        print.Add(Strings.List[275]); // KPOS STATUS
                        print.Add(string.Empty);
                        // Label left-aligned in 16 columns, value right-aligned in 14, giving
                        // 30-character lines.
                        print.Add(string.Format("{0,-16}{1,14}", Strings.List[280], card.Number));
                        print.Add(string.Format("{0,-16}{1,14}", Strings.List[276], card.Id));
                        print.Add(card.Name);
                        if ((card.Address != null) &&
                            (card.Address.Length > 0)) print.Add(card.Address);
                        print.Add(string.Empty);
                        print.Add(string.Format("{0,-16}{1,14}", Strings.List[277], off.ToString("N2", Formats.Digits.LocalFull)));
                        // Three columns of 10, 6 and 14 keep this line at the same 30 characters
                        // as the others.
                        print.Add(string.Format("{0,-10}{1,-6}{2,14}", Strings.List[278],
                            percent.ToString("N2", Formats.Digits.LocalFull) + "%",
                            image.ToString("N2", Formats.Digits.LocalFull)));

                        print.Add(Strings.List[185]); // ----------------------------------------

                        // header
                        fiscal.Header(fiscal.LinePtr, string.Empty);
                        fiscal.Header(fiscal.LineUser, string.Empty);

                        Albeno.Pos.ReceiptsStatistics statistics = new ReceiptsStatistics();

                        // SkipDocument is called only when the print call returns a non-null
                        // result.
                        if (fiscal.PrintNonFiscalReceipt(statistics, print) != null)
                            SkipDocument();
                    }
                }
            }
        }

        #endregion

        #region DISCOUNT

        /// <summary>
        /// Works only when RightsUser returns a positive value. The discount goes to the current
        /// item when the document view is active and an item is selected; otherwise it goes to the
        /// whole document.
        /// </summary>
        private void buttonDiscount_Clicked(object sender, EventArgs e)
        {
            int user = RightsUser(15, Strings.List[142]); // "Popust"
            if (user > 0)
            {
                // With Ptr 2 but no selected item (Current == -1), control falls to the document
                // discount branch.
                if ((Ptr == 2) && // 2 == Document
                    (receiptsMaster.Current != -1))
                {
                    ReceiptRecord item =
                        receiptsMaster.Receipt.Items[receiptsMaster.Current].Record;

                    // NE mogu popustiti ako se nfpitem opusta na STAVKU ili dokument, ili ....
                    if (!receiptsMaster.Receipt.Items[receiptsMaster.Current].ForcedDiscountApplied &&
                        item.DiscountBlockType == 0 &&   //Ovdje se provjerava da li stavka ima zabranu za popustom
                        ReceiptItemStatusManager.CheckReceiptItemStatusType(receiptsMaster.Receipt.Items[receiptsMaster.Current], ReceiptItemStatusType.Item))
                    {
                        // The dialog starts from the item's current user discount, so the operator
                        // edits the existing value.
                        DiscountDialog dd = new DiscountDialog(item.Fiscal.NameItemScreenDisplay, item.OffUser);
                        dd.ShowDialog(this);

                        if (dd.DialogResult == DialogResult.OK)
                            receiptsMaster.Off(dd.Result);
                    }
                    else
                        Message.Show(this, Strings.List[0], Strings.List[173], item.Fiscal.NameItemScreenDisplay);
                }
                else
                {
                    DiscountDialog dd = new DiscountDialog(Strings.List[143], // "Dokument", 
                        receiptsMaster.Receipt.OffUser);
                    dd.ShowDialog(this);

                    if (dd.DialogResult == DialogResult.OK) receiptsMaster.Off(dd.Result);
                }

                // The preview is rebuilt after every rights-approved click, even when the dialog
                // was cancelled or the item refused a discount.
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
            }
        }

        /// <summary>
        /// Right-aligns right so the line fills the printer's paper width. Example: width 40 and a
        /// 25-character left pads right to 15 characters; with an empty right, left is followed by
        /// spaces up to the width.
        /// </summary>
        private string FormatLine(string left, string right)
        {
            return string.Format(
                        "{0}{1}",
                        left,
                        right.PadLeft(((FiscalBase)fiscal).PaperWidth - left.Length));
        }

        /// <summary>
        /// Fraud scanning and reset run first whenever a proxy exists, before any of the loyalty
        /// branches.
        /// </summary>
        private void OnSetTransaction(Draft draft)
        {
            // FraudManagement svakom artiklu postavlja redom brojeve racuna pocevsi od jedinice
            if (fraudManagementProxy != null)
            {
                fraudManagementProxy.FraudManagementScan(receiptsMaster.Receipt.Items, true);
                // Reset brojeva svih artikala za FraudManagement
                fraudManagementProxy.FinishShopping();
            }

            // When non-fiscal receipts are not allowed and loyalty info is present, only a points
            // summary is handled and the method returns. The redeem, virtual receipt and
            // Deactivate steps below are skipped in that case.
            if (!fiscal.FlagNonFiscalReceiptAllowed && loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null)
            {
                // The customer name is cut to at most 20 characters to fit the summary line.
                string kupacImeILogin = loyaltyCardValidator.LoyaltyCardInfoResponse.Customer.Name.Length > 20 ? loyaltyCardValidator.LoyaltyCardInfoResponse.Customer.Name.Substring(0, 20) : loyaltyCardValidator.LoyaltyCardInfoResponse.Customer.Name;
                string prijePromjenePosjeceniSadasnjeBodovi = loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.PointsBeforeCurrentTransaction.ToString("N0", Formats.Digits.Local); ;
                string sadasnjePosjeceniSadasnjeBodovi = loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransaction.ToString("N0", Formats.Digits.Local); ;
                string koristeneBodoveSadasnje = loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.UsedPoints.ToString("N0", Formats.Digits.Local);
                string kupoviniBodoviNakon = loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.TotalPoints.ToString("N0", Formats.Digits.Local);

                StringCollection print = new StringCollection();
                //Puni se ime prezime itd.
                print.Add(FormatLine(string.Format("{0}{1}", Strings.List[801], kupacImeILogin), string.Empty));
                print.Add(FormatLine(string.Format("{0}{1}", Strings.List[802], prijePromjenePosjeceniSadasnjeBodovi), string.Empty));
                print.Add(FormatLine(string.Format("{0}{1}", Strings.List[803], sadasnjePosjeceniSadasnjeBodovi), string.Empty));
                print.Add(FormatLine(string.Format("{0}{1}", Strings.List[804], koristeneBodoveSadasnje), string.Empty));
                print.Add(FormatLine(string.Format("{0}{1}", Strings.List[805], kupoviniBodoviNakon), string.Empty));
                // The summary is printed only when the response is OK, but the method returns
                // either way.
                if (loyaltyCardValidator.LoyaltyCardInfoResponse.IsOK)
                {
                    fiscal.PrintNonFiscalReceipt(null, print);
                }
                return;
            }

            // A customer is identified: send the transaction, show the card form if that succeeds,
            // and build the virtual receipt.
            if (receiptsMaster.LoyaltyCustomerIdentifier != null)
            {

                // message box ovdje - otvara se vece popup prozor za upis kartice
                Enabled = false;
                // The card form opens only when SetTransaction returns true. The info message and
                // re-enabling of the form run in both outcomes.
                if (loyaltyCardValidator.SetTransaction(draft, ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, receiptsMaster.Receipt.BigTotal))
                {
                    cardFormInfo = CardFormFactory.Get(host.User.Point.Sector.LoyaltyCard);
                    cardFormInfo.OnCloseCardForm(this, loyaltyCardValidator, fiscal, host, draft);
                }
                loyaltyCardValidator.DisplayInfoMessage(this);
                Enabled = true;

                loyaltyCardValidator.VirtualReceipt(draft, host, VReceiptConfiguration, new VReceiptHelper(serverEsir));
            }
            else
            {
                // With no customer, the redeem offer is still confirmed, with null as the second
                // argument.
                if (ILoyaltySuperCardRedeemOffer != null)
                    ILoyaltySuperCardRedeemOffer.OnConfirmRedeemOffer(ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, null);
            }

            // Runs after both customer branches, but not after the early return above.
            if (ILoyaltySuperCardRedeemOffer != null)
                ILoyaltySuperCardRedeemOffer.Deactivate(false);
        }

        /// <summary>
        /// Builds the loyalty lines for the POS slip. It returns an empty list when non-fiscal
        /// receipts are allowed; otherwise it returns four lines: receipt label with earned points,
        /// blank, used and total points, blank.
        /// </summary>
        private IList<string> OnSetTransactionCardOnline(Draft draft)
        {
            if (fiscal.FlagNonFiscalReceiptAllowed)
            {
                return new List<string>();
            }

            IList<string> pos_slip = new List<string>();

            if (receiptsMaster.LoyaltyCustomerIdentifier != null)
            {
                // message box ovdje - otvara se vece popup prozor za upis kartice
                Enabled = false;
                // Same card flow as OnSetTransaction, but without the virtual receipt step.
                if (loyaltyCardValidator.SetTransaction(draft, ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, receiptsMaster.Receipt.BigTotal))
                {
                    cardFormInfo = CardFormFactory.Get(host.User.Point.Sector.LoyaltyCard);
                    cardFormInfo.OnCloseCardForm(this, loyaltyCardValidator, fiscal, host, draft);
                }
                loyaltyCardValidator.DisplayInfoMessage(this);
                Enabled = true;
            }

            // The receipt label is followed by the POS number and the point's receipt counter
            // minus one; for example, POS 3 with counter 124 gives "[3-123]".
            string pos_receiptInfo =
                        fiscal.ReceiptNoLabeler() +
                        string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - 1);

            try
            {
                // Any exception while reading points, such as a missing loyalty response, falls to
                // the catch block.
                pos_slip.Add(
                    pos_receiptInfo +
                        (fiscal is FpFX1300mk ?
                            //Pri pojavljivanju balansa uz otvaranje separata automatski se ispisuju bodovi u fiskalni dio klona
                            string.Empty :
                            string.Format(
                            " {0}+:{1}",
                            Strings.List[775],
                            loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransaction.ToString("N0", Formats.Digits.Local))));
                pos_slip.Add("");
                pos_slip.Add
                (
                    fiscal is FpFX1300mk ?
                    //Pri pojavljivanju balansa uz otvaranje separata automatski se ispisuju bodovi u fiskalni dio klona
                       string.Empty :
                       string.Format("{0}-:{1} {2}:{3}", Strings.List[775], loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.UsedPoints.ToString("N0", Formats.Digits.Local), Strings.List[776], loyaltyCardValidator.LoyaltyCardInfoResponse.PointsStat.TotalPoints.ToString("N0", Formats.Digits.Local))
                       );
                pos_slip.Add("");
            }
            catch
            {
                // The fallback keeps the same four-line shape: the receipt label, then three blank
                // lines.
                pos_slip = new List<string>();
                pos_slip.Add(pos_receiptInfo);
                pos_slip.Add("");
                pos_slip.Add("");
                pos_slip.Add("");
            }

            return pos_slip;
        }

        /// <summary>
        /// Direct card payment reuses the general payment handler with the DirectCards context.
        /// </summary>
        public void buttonPaymentCardDirect_Clicked(object sender, EventArgs e)
        {
            buttonPaids_Clicked(null, new ContextEventArgs(ClickContext.DirectCards));
        }

        /// <summary>
        /// Payments are reverted first, then the receipt modifiers are reversed on the current
        /// receipt.
        /// </summary>
        private void RevertPaidsAndReceipt(Draft draft, IPaids paids)
        {
            paids.RevertTransaction(draft, this);
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
        }

        #endregion
    }
}
