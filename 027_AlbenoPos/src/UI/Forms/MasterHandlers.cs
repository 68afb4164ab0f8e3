using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The main window's handlers that MasterUI.cs, Master.StartupAndWposSposImport.cs (readers) and AdditionalButtonsController wire (item
    /// entry from the prompt, the bar-code readers and the shortcuts, the receipt list's events, additional buttons),
    /// and the discount modifiers' calls back into the window (IDiscountReporter, IDiscountPointItemsExtension).
    /// </summary>
    internal partial class Master
    {
        /// <summary>
        /// A code entered at the prompt (typed, or a reader's packet through OnBuffer): a weighed-item bar code of
        /// the scales (Hosts.Scales), the 19-digit bar code of an almost expired item, or an item code taken with the
        /// prompt's count or the scale's weight.
        /// </summary>
        private void promptMaster_EditsEnter(object sender, EventArgs e)
        {
            string code = promptMaster.Buffer;
            if (Regex.IsMatch(code, host.Scales.Regular))
            {
                RecordScales(code);
            }
            else if (Regex.IsMatch(code, host.Scales.RegularKpos))
            {
                RecordScalesKpos(code);
            }
            else if (Regex.IsMatch(code, host.Scales.RegularSpecial))
            {
                RecordScalesSpecial(code);
            }
            else if (Regex.IsMatch(code, @"^8[0-9]{18}$"))
            {
                RecordAlmostExpiredDiscount(code);
            }
            else if (promptMaster.WeightMultiplyUsed)
            {
                RecordWeightMultiplyUsed(2, 0, code);
            }
            else
            {
                Record(2, 0, code);
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
            }
            digitsMaster.OnReset();
        }

        /// <summary>
        /// Multiply with nothing typed: the count is the weight on the scale.
        /// </summary>
        private void promptMaster_WeightRequest(object sender, EventArgs e)
        {
            decimal weight = scale == null ? 0 : scale.Weight();
            if (!digitsMaster.OnMultiplyWeight(weight))
            {
                Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[81]);
            }
        }

        /// <summary>
        /// A reader's packet goes, on the window's thread, to the form that takes input now (buffer: this window, a
        /// dialog it opened, or none while input is held).
        /// </summary>
        private void Reader_ReadBuffer(object sender, ReaderEventArgs e)
        {
            BeginInvoke(new Action<string>(OnReaderBuffer), e.Buffer);
        }

        /// <summary>
        /// The QR reader ends its packets with the delimiter it was started with, which is cut off.
        /// </summary>
        private void Reader_ReadBufferQR(object sender, ReaderEventArgs e)
        {
            BeginInvoke(new Action<string>(OnReaderBuffer), e.BufferTrim);
        }

        private void OnReaderBuffer(string packet)
        {
            if (buffer != null)
            {
                buffer.OnBuffer(packet);
            }
        }

        /// <summary>
        /// A packet for this window is entered through the keypad's owner (the prompt, or the cash entry).
        /// </summary>
        public override void OnBuffer(string packet)
        {
            digitsMaster.OnPacket(packet);
        }

        /// <summary>
        /// Keys typed go to the keypad the cashier would touch: the log-on keypad before the log-on (Ptr 0), the main
        /// keypad after it, as the dialogs forward them to theirs; Escape clears what the keypad's owner holds.
        /// </summary>
        private Digits Keypad
        {
            get { return Ptr == 0 ? digitsStart : digitsMaster; }
        }

        protected override bool OnDecimal()
        {
            Keypad.OnDecimal();
            return true;
        }

        protected override bool OnDelete()
        {
            Keypad.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            Keypad.OnDigit(digit);
            return true;
        }

        /// <summary>
        /// A letter reaches the prompt only when the sector lists it (static item SpecialCharactersOnPrompt, read at log-on).
        /// </summary>
        protected override bool OnLetter(char letter)
        {
            return Ptr == 0 ? base.OnLetter(letter) : specials.OnExecute(letter);
        }

        protected override bool OnEnter()
        {
            Keypad.OnEnter();
            return true;
        }

        protected override bool OnMultiply()
        {
            Keypad.OnMultiply();
            return true;
        }

        protected override bool OnEscape()
        {
            Keypad.OnReset();
            return true;
        }

        /// <summary>
        /// The arrows move through the receipt's lines (once the list is on, to pick a line to void), as the dialogs' lists.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            return Ptr != 0 && receiptsMaster.OnArrow(keys);
        }

        /// <summary>
        /// F1 on the log-on page is End, as on the dialogs with a start page (Backs).
        /// </summary>
        protected override bool OnEnd()
        {
            if (Ptr == 0)
            {
                buttonEnd_Clicked(null, null);
            }
            return true;
        }

        /// <summary>
        /// Without touch the keypads hide with the buttons beside them; their keys are operator keys, as the payment
        /// dialog's (Paids): Alt+X cash, Alt+L the list, Alt+D void, Alt+O Other, Alt+I items, Alt+E deposit (the cover
        /// search), Alt+P payments, Alt+T discount, Alt+W drawer, Alt+Y loyalty, each while its button would take a touch,
        /// and on the log-on page Alt+R the reports (the Reports dialog takes the keyboard without touch), Alt+P prices,
        /// Alt+L local mode and Alt+I the L-PFR info.
        /// </summary>
        protected override bool OnOperator(Keys keys)
        {
            if (Ptr == 0 && keys == Keys.R)
            {
                buttonReports_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.O)
            {
                buttonAdditional_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.X && buttonCash.Enabled)
            {
                buttonCash_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.L && pushReceiptList.Enabled)
            {
                pushReceiptList.Pushed = !pushReceiptList.Pushed;
            }
            else if (Ptr == 1 && keys == Keys.D && buttonVoid.Enabled)
            {
                buttonDelete_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.I && buttonSearchTradeItems.Enabled)
            {
                buttonSearch1_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.E && buttonSearchCovers.Enabled)
            {
                buttonSearch2_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.P && buttonPayments.Enabled)
            {
                buttonPaids_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.T && buttonDiscount.Enabled)
            {
                buttonDiscount_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.W && buttonDrawer.Enabled)
            {
                buttonDrawer_Clicked(null, null);
            }
            else if (Ptr == 1 && keys == Keys.Y && buttonLoyalty.Enabled)
            {
                buttonLoyalty_Clicked(null, null);
            }
            else if (Ptr == 0 && keys == Keys.P && buttonPricesStart.Enabled)
            {
                buttonPricesStart_Clicked(null, null);
            }
            else if (Ptr == 0 && keys == Keys.L && buttonLocal.Enabled)
            {
                buttonLocal_Clicked(null, null);
            }
            else if (Ptr == 0 && keys == Keys.I && buttonLpfrInfo.Enabled)
            {
                buttonLpfrInfo_Clicked(null, null);
            }
            return true;
        }

        /// <summary>
        /// The window closed (End): the devices are stopped as after a failed start, so that no reader is left in its read.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            StopDevices();
            base.OnClosed(e);
        }

        /// <summary>
        /// A shortcut takes its item as a search result does: with the scale's weight when one was taken.
        /// </summary>
        private void shortcutsMaster_CurrentChanged(object sender, EventArgs e)
        {
            Shortcut shortcut = shortcutsMaster.List[shortcutsMaster.Current];
            if (shortcut == null)
            {
                return;
            }
            logShortCutInput = new LogOnPosShortCutInput { Name = shortcut.Name, Ptr = shortcut.Ptr, Quick = shortcut.Quick, Service = shortcut.Service };
            if (promptMaster.WeightMultiplyUsed)
            {
                RecordWeightMultiplyUsed(1, shortcut.Ptr, null);
            }
            else
            {
                Record(1, shortcut.Ptr, null);
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
            }
            digitsMaster.OnReset();
        }

        /// <summary>
        /// A touch on the shortcuts makes them the master list, which they show themselves; the groups' touch lets
        /// them go (groupsMaster_Mastered). Nothing else in the window follows it.
        /// </summary>
        private void shortcutsMaster_Mastered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The list button lets the cashier pick receipt lines (to void one) in the receipt list.
        /// </summary>
        private void pushReceipt_PushChanged(object sender, EventArgs e)
        {
            receiptsMaster.IS_Enabled = pushReceiptList.Pushed;
        }

        /// <summary>
        /// The receipt's buttons work once it has a line; void works on the selected line. Hold parks a receipt with lines
        /// and recalls a held one onto an empty receipt, for a clerk with the hold right (6) read at log-on; Reset drops the
        /// receipt for one with the void right (4); Discount (on the selected line while the list is on, else on the
        /// receipt), Coupons, Partner (where the log-on showed it), Display, Administrative ban and Export to document work
        /// on a receipt with lines, and so does Forced discount for a clerk with its right (26). Cash also closes a receipt
        /// whose lines are all voided (buttonCash_Clicked's branch for a receipt with items and no total).
        /// </summary>
        private void receiptsMaster_CurrentChanged(object sender, EventArgs e)
        {
            bool lines = receiptsMaster.AddsLive > 0;
            buttonPayments.Enabled = pushReceiptList.Enabled = lines;
            buttonCash.Enabled = receiptsMaster.Receipt.Items.Count > 0;
            buttonVoid.Enabled = lines && receiptsMaster.Enabled && receiptsMaster.Current != -1;
            buttonDiscount.Enabled = lines && host.Kpos2 == null;
            buttonsController.GetButton(AdditionalButtonType.Hold).Enabled = rightHolds && (lines || receiptsMaster.Holds > 0);
            buttonsController.GetButton(AdditionalButtonType.Reset).Enabled = rightDelete && lines;
            buttonsController.GetButton(AdditionalButtonType.Coupons).Enabled = lines;
            buttonsController.GetButton(AdditionalButtonType.Partner).Enabled = partner && lines;
            buttonsController.GetButton(AdditionalButtonType.Display).Enabled = lines;
            buttonsController.GetButton(AdditionalButtonType.ForcedDiscountItems).Enabled = rightForcedDiscountItems && lines;
            buttonsController.GetButton(AdditionalButtonType.AdministrativeBan).Enabled = lines;
            buttonsController.GetButton(AdditionalButtonType.ExportItemsToDocument).Enabled = lines;
            // An imported order's card keeps Kpos import off (buttonKposImport_Clicked) until the card or its receipt is gone.
            buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = receiptsMaster.Receipt.Kpos2 == null || receiptsMaster.Receipt.Kpos2.Stick == null;
        }

        private void receiptsMaster_EnabledChanged(object sender, EventArgs e)
        {
            receiptsMaster_CurrentChanged(sender, e);
        }

        /// <summary>
        /// The fiscal printer takes no more lines on this receipt.
        /// </summary>
        private void receiptsMaster_LimitCount(object sender, EventArgs e)
        {
            Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[139]);
        }

        /// <summary>
        /// The receipt's amount would pass what the fiscal printer takes.
        /// </summary>
        private void receiptsMaster_LimitTotal(object sender, EventArgs e)
        {
            Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[140]);
        }

        /// <summary>
        /// A line added to the receipt is shown on the printer's display and on the customer display.
        /// </summary>
        private void receiptsMaster_DisplayEvent(object sender, DisplayEventArgs e)
        {
            fiscal.Display(e.Buffer);
            secondaryDisplay.Display(e.NameItem, e.Price, e.Count, e.Total, string.Empty, receiptsMaster.Receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), string.Empty);
        }

        private void buttonAdditional_Clicked(object sender, EventArgs e)
        {
            buttonsController.Show();
        }

        public void buttonPaperCut_Clicked(object sender, EventArgs e)
        {
            Errors errors = fiscal.CutPaper();
            if (errors != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[516], errors.Message);
            }
        }

        /// <summary>
        /// The card of the external loyalty scheme is read for this receipt, which keeps it (the receipt's modifier and
        /// its header read it).
        /// </summary>
        public void buttonExternalLoyalty_Clicked(object sender, EventArgs e)
        {
            if (externalLoyaltyCardValidator.Identify())
            {
                receiptsMaster.Receipt.ExternalLoyaltyIdentifier = externalLoyaltyCardValidator.CardNumber;
            }
        }

        public void ActivateLoyaltyCard_Clicked(object sender, EventArgs e)
        {
            loyaltyCardValidator.ActivateCard();
        }

        public void buttonOnLineVoucherStatusChange_Clicked(object sender, EventArgs e)
        {
            using (StatusVouchersCheckChange form = new StatusVouchersCheckChange(host, host.User.Ptr))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// A gift card is sold (VoucherManager: code, payment, slips).
        /// </summary>
        public void buttonGiftVoucher_Clicked(object sender, EventArgs e)
        {
            Errors errors = new VoucherManagerFactory().Create(this, host, posTerminal, fiscal, receiptModifiersManager.IsActive).Execute();
            if (errors != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[949], errors.Message);
            }
        }

        /// <summary>
        /// Utility bill payment (the button shows while the static item EnableUtilityBillPayment is set; its value is the
        /// HUB3 host's address:port, UbpServerDataConfiguration): the cashier picks the payee and scans its slip (UbpPayeeList,
        /// also from the QR reader). The payees are the six the list knows by id (1 to 6, see UbpPayeeList.GetPayeeBarCodeType);
        /// the payer helper holds every payee's slip data, so it is asked for no single payee (NONE). A slip read is paid as
        /// a session of one order (PayHUB3Slip).
        /// </summary>
        internal void buttonHUB3_Clicked(object sender, EventArgs e)
        {
            PayeePaymentSlipBarCodeType[] types = { PayeePaymentSlipBarCodeType.EPS, PayeePaymentSlipBarCodeType.INFOSTAN, PayeePaymentSlipBarCodeType.TELENOR, PayeePaymentSlipBarCodeType.JKP_INFORMATIKA, PayeePaymentSlipBarCodeType.ORION_TELEKOM, PayeePaymentSlipBarCodeType.POSTA_NET };
            List<UbpPayee> payees = new List<UbpPayee>();
            for (int i = 0; i < types.Length; i++)
            {
                payees.Add(new UbpPayee(i + 1, types[i].ToString()));
            }
            Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper = host.GetUbpPayerHelper(PayeePaymentSlipBarCodeType.NONE);
            if (ubpPayerHelper == null)
            {
                return;
            }
            using (UbpPayeeList form = new UbpPayeeList(payees, Strings.List[708], string.Empty, readerQR, ubpPayerHelper))
            {
                form.ShowDialog(this);
                if (form.UbpPayee != null && form.UbpPayee.IznosOriginal > 0.0M)
                {
                    PayHUB3Slip(form.UbpPayee, ubpPayerHelper);
                }
            }
        }

        /// <summary>
        /// The slip read becomes the one order of a new HUB3 session under the till's ZID (sp_GetZID): the order is checked
        /// by the HUB3 host, stored with its status and fee (sp_InsertSesijaNalog), the session authorized (stored with
        /// sp_UpdateSesijaNalog), and the confirmation printed; the first error stops it and is shown.
        /// </summary>
        private void PayHUB3Slip(IPayeePaymentSlipBuilder slip, Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper)
        {
            HUB3Data data = new HUB3Data(ubpPayerHelper, new LogOnPosFactory().CreateUBP(host, slip.BarCode));
            string[] values = { "SRB2D000", "RSD", slip.Iznos, string.Empty, string.Empty, string.Empty, slip.Naziv_primalac, slip.Ulica_i_broj_primalac, slip.Ptt_i_mesto_primalac, slip.Racun_ili_iban_primalac, slip.Model_primalac, slip.Poziv_na_broj_primalac, slip.Sifra_namene_primalac, slip.Opis_placanja_primalac };
            for (int i = 0; i < values.Length; i++)
            {
                data.SetValues(i + 1, values[i] ?? string.Empty, 0);
            }
            HUB3Session session = new HUB3Session(host.GetZID(string.Empty, host.ConnectionString));
            HUB3Account account = new HUB3Account(1, data, new HUB3AccountReceived(session.ZID.ZID, HUB3Protocol.responceCodeOk, string.Empty, 0.0M, 0.0M, HUB3ResponceTransactionType.CheckAccount));
            session.HUB3AccountCollection.Add(account);
            Albeno.Pos.SCO.UbpServerDataConfiguration server = new Albeno.Pos.SCO.UbpServerDataConfiguration(host.User.Point.StaticItems.GetString(StaticItemType.EnableUtilityBillPayment));
            // Checked before it is stored: sp_InsertSesijaNalog takes the order's status and fee from the host's answer.
            Errors errors = HUB3Protocol.HUB3AccountChecker(account, session.ZID.ZID, host, server.ADDRESS, server.PORT);
            if (errors == null)
            {
                errors = Host.InsertSesijaNalog(host.User.Point.Sector.Id, host.PosNumber, session, host.User.Ptr, host.ConnectionString, host.User.Session.Id);
            }
            if (errors == null)
            {
                errors = HUB3Protocol.HUB3SessionAuthorization(session, host, server.ADDRESS, server.PORT);
            }
            if (errors == null)
            {
                HUB3NonFiscalBuilder builder = new HUB3NonFiscalBuilder();
                System.Collections.Specialized.StringCollection print = builder.FormatHeader(session, host.User.Point.Name, host.User.Name, host, session.ZID.OznakaFirme + session.ZID.OznakaLokacije + session.ZID.OznakaKase);
                foreach (string line in builder.FormatFooter(session))
                {
                    print.Add(line);
                }
                errors = fiscal.PrintNonFiscalReceipt(null, print);
            }
            if (errors != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[708], errors.Message);
            }
        }

        public void PosTerminalArchive_Clicked(object sender, EventArgs e)
        {
            new PosTerminalArchiveManager(host, fiscal).Manager(this);
        }

        /// <summary>
        /// A free (gratis) item handed out is booked on the session: its bar code is read and looked up, and the item is
        /// booked with the quantity its bar code stands for.
        /// </summary>
        public void buttonFreeTradeItems_Clicked(object sender, EventArgs e)
        {
            TextDialog textDialog = new TextDialog(Strings.List[567], Strings.List[567]);
            Buffer = textDialog;
            textDialog.SetInputLengthRange(1, 25);
            textDialog.ShowDialog(this);
            Buffer = this;
            if (textDialog.DialogResult != DialogResult.OK)
            {
                return;
            }
            FreeTradeItem item = new FreeTradeItem();
            Errors errors = host.GetFreeTradeItem(item, textDialog.DialogText);
            if (errors == null)
            {
                item.Quantity = item.BarcodeQuantity;
                errors = host.InsertFreeTradeItems(new List<FreeTradeItem> { item });
            }
            if (errors != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[567], errors.Message);
            }
        }

        /// <summary>
        /// The card terminal's menu for its last transaction (void it, or print its slip again).
        /// </summary>
        public void buttonPosTerminalLastTransaction_Clicked(object sender, EventArgs e)
        {
            new PosTerminalValidator(posTerminal).CreatePosTerminalManager(fiscal, host).Manager(this);
        }

        /// <summary>
        /// The coupons the receipt earns as it stands, from a draft of it (as ReceiptDraftBuilder makes one).
        /// </summary>
        public void buttonCoupons_Clicked(object sender, EventArgs e)
        {
            CloneReceiptDraftBuilder draftBuilder = new CloneReceiptDraftBuilder(receiptsMaster.Receipt);
            receiptModifiersManager.ModifyReceipt(BillClosingType.NormalPreview, draftBuilder.GetReceipt);
            Draft draft = draftBuilder.Draft();
            ModifyDraft(draft, BillClosingType.NormalPreview);
            Coupon.Show(this, draft.CouponsDisplayItems.TotalCoupons, draft.CouponsDisplayItems);
        }
    
        /// <summary>
        /// A discount's message (a bill bar-code discount) is shown once; the same messages again are not shown.
        /// </summary>
        public void Report(int ptr, string message)
        {
            isReportShown.AddMessage(ptr, message);
            string shown = isReportShown.Show();
            if (shown.Length > 0)
            {
                MessageAlert.Show(this, shown);
            }
        }

        /// <summary>
        /// A coupon discount that won points lets the cashier choose the point items, once a bill for each coupon
        /// discount; the items chosen are carried to each later draft of the bill.
        /// </summary>
        public void Extend(int points, Draft draft, CouponDiscount couponDiscount)
        {
            if (pointItems != null)
            {
                draft.PointItems = pointItems;
            }
            if (pointItemsCouponDiscount.Contains(couponDiscount))
            {
                return;
            }
            pointItemsCouponDiscount.Add(couponDiscount);
            using (PointItems form = new PointItems(points, draft, couponDiscount))
            {
                form.ShowDialog(this);
            }
            pointItems = draft.PointItems;
        }
    }
}
