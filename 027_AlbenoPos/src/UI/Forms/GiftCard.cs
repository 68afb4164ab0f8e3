/*
 * Runs the gift-card sale dialog: the operator picks a preset amount or types one, then the sale
 * step validates it, reads the card barcode, parses it and asks the EFT terminal to activate the
 * card. A successful activation, or a previous transaction recovered from the terminal, becomes a
 * Payment read through Result, and the form closes with OK. Refusals and terminal errors are
 * reported to the host with a status code and the form closes with Abort. The slip print manager
 * is created before the outcome is known and stays readable afterwards. After a communication
 * error, OnGift's callers pass the returned helper's card to LastTransactionData when its
 * OnResults is set.
 */
#region USING_DIRECTIVES

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using Drawing = System.Drawing;
using Digits = Albeno.Pos.Formats.Digits;

using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.SCO;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;
using Albeno.Commons.Binary;
#endregion

namespace Albeno.Pos.UI.Forms
{
    internal class GiftCard : Base
    {

        private readonly Host host;
        /// <summary>
        /// Used as the payment type in every Payment and EftTransactionDataReceived this form
        /// builds; nothing reassigns it.
        /// </summary>
        private readonly PaymentType paymentType = PaymentType.Cash;
        private readonly IPosTerminal posTerminal;
        private readonly bool registeredLoyalty;

        /// <summary>
        /// Preset choices; each Result's first argument is read back as Ptr and used as the amount,
        /// and -1 marks the free-entry row.
        /// </summary>
        private ResultCollection results = new ResultCollection(); 
        private Controls.Results resultsSearch;
        /// <summary>
        /// Set only by a successful activation or a recovered last transaction; otherwise Result
        /// stays null.
        /// </summary>
        private Payment result;

        /// <summary>
        /// PaidHeader allows a filtered amount of at most this plus 3 characters, that is 8, e.g.
        /// "20000.00".
        /// </summary>
        private readonly int amountMaximalLength = 5;

        private Master owner;

        /// <summary>
        /// Replaced on each activation attempt before the terminal outcome is checked, so
        /// NonFiscalPrintManagerReject also returns it after a refusal.
        /// </summary>
        private INonFiscalPrintManager slipReceiptPrintManager;
        private IFiscal fiscal;

        /// <summary>
        /// Filled from the barcode dialog; stays empty when barcode input is turned off, and the
        /// parser then receives the empty string.
        /// </summary>
        public string BarKod = string.Empty; 
        private bool HasBarCodeInput = true;

        /// <summary>
        /// Read once in the constructor from the sector's EFT payment and used as the id of every
        /// Payment created here.
        /// </summary>
        private readonly int idPayment;
        /// <summary>
        /// Inclusive bounds checked by ValidatePayment; 50 and 20000 both pass, 49.99 fails.
        /// </summary>
        private readonly decimal minGiftCardValue = 50;
        private readonly decimal maxGiftCardValue = 20000;

        private IContainer components;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.TextInput textAmount;
        private Albeno.Pos.UI.Controls.Digits digits;
        private Albeno.Pos.UI.Controls.Button buttonSales;

        public GiftCard(Host host, IPosTerminal posTerminal, Master owner,bool hasBarCodeInput, IFiscal fiscal, bool registeredLoyalty)
        {
            this.host = host;
            this.registeredLoyalty = registeredLoyalty;
            this.posTerminal = posTerminal;
            this.owner = owner;
            this.HasBarCodeInput = hasBarCodeInput;

            InitializeComponent();

            // Reading Handle creates the window handle, so this must run after
            // InitializeComponent; the OR keeps the extended styles already set.
            this.fiscal = fiscal;
            // 2012-10-08 Composite style added for transparency !
            int exStyle = NativeWinAPI.GetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE);
            exStyle |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE, exStyle);
            
            // Without a touch screen the on-screen keypad and end button are hidden, and key
            // presses arrive through OnDigit, OnDelete and the other overrides.
            if (!Touch)
            {
                buttonEnd.Visible = digits.Visible = false;
            }

            textAmount.Title = Strings.List[676];
            textAmount.Message = Strings.List[472];
            // Overrides the minimum of 3 set by the designer, so a buffer of any length is
            // accepted here and the amount checks happen in ValidatePayment.
            textAmount.MinimalLength = 0; 
            digits.Owner = textAmount;

            // Keeps buttonSales enabled only while the buffer has text.
            textAmount.TextChanged += TextAmountOnTextChanged;
            
            idPayment = host.User.Point.Sector.EftPayment.Id;

            // Adding order decides which row is which; resultsSearch_CurrentChanged only checks
            // whether the current row's Ptr is above zero.
            results.Add(new Result(2000, 1, "2000 RSD", string.Empty, new object[] { null }));
            results.Add(new Result(3000, 2, "3000 RSD", string.Empty, new object[] { null }));
            results.Add(new Result(5000, 3, "5000 RSD", string.Empty, new object[] { null }));
            results.Add(new Result(-1, 4, Strings.List[743].ToUpper(), string.Empty, new object[] { null }));
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
            resultsSearch.List = results;
            resultsSearch.CurrentChanged += resultsSearch_CurrentChanged;
            // Called once by hand so the initial selection sets keypad visibility; if that row is
            // a preset this also writes its amount into the buffer through OnEnter.
            resultsSearch_CurrentChanged(null, null);

        }

        /// <summary>
        /// Returns true without asking when barcode input is off; otherwise the dialog accepts 3 to
        /// 25 characters and only OK stores the text in BarKod.
        /// </summary>
        private bool OnBarCodeGiftCard()
        {
            if (HasBarCodeInput == false) { return true; }
            TextDialog dialog = new TextDialog(Strings.List[740].ToUpper(), Strings.List[742]);
            dialog.Password = false;
            dialog.ShowKeyboard = false;
            dialog.SetInputLengthRange(3, 25);
            owner.Buffer = dialog;

            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                BarKod = dialog.DialogText;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clearing the keypad first empties the buffer, so OnEnter's first branch writes the
        /// preset amount, e.g. 3000 becomes "3000.00" in the local format, without starting a sale.
        /// The free-entry row (Ptr -1) shows the keypad and input instead.
        /// </summary>
        private void resultsSearch_CurrentChanged(object sender, EventArgs e)
        {
            if (DesignMode) { return; } 
            digits.OnReset();

            if (results[resultsSearch.Current].Ptr > 0)
            {
                digits.Visible = false; 
                textAmount.Visible = false; 

                OnEnter(); 
            }
            else
            {
                digits.Visible = true; 
                textAmount.Visible = true;
            }
        }

        /// <summary>
        /// With an empty buffer and a preset row, Enter only fills in the preset amount. A sale
        /// starts only when the keypad is visible, which resultsSearch_CurrentChanged sets just for
        /// the free-entry row. With a preset, the sale goes through the sales button or Alt+F7. Any
        /// exception is swallowed and reported as false.
        /// </summary>
        protected override bool OnEnter()
        {
            // 2011-06-17 A check for empty buffer added
            try
            {               
                if (string.IsNullOrEmpty(textAmount.Buffer) && results[resultsSearch.Current].Ptr > 0)
                {
                    digits.OnPacket(results[resultsSearch.Current].Ptr.ToString("0.00", Digits.Local));
                    return true;
                }

                if (digits.Visible && !string.IsNullOrEmpty(textAmount.Buffer) && Converter.Convert2Decimal(textAmount.Buffer) > 0)
                {
                    var eftTransactionType = OnGift();
                    if (eftTransactionType.OnResults)
                    {
                        LastTransactionData(eftTransactionType.OnCardPay);
                    }

                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; buttonSales starts disabled until TextAmountOnTextChanged sees input,
        /// and textAmount's minimum length of 3 is replaced by 0 in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.textAmount = new Albeno.Pos.UI.Controls.TextInput();
            this.digits = new Albeno.Pos.UI.Controls.Digits();
            this.buttonSales = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(400, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(240, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // textAmount
            // 
            this.textAmount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.textAmount.Keyboard = Albeno.Pos.UI.KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 191);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 5;
            this.textAmount.MinimalLength = 3;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new System.Drawing.Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = false;
            this.textAmount.Visible = false;
            this.textAmount.EditsEnter += new System.EventHandler(this.textAmount_EditsEnter);
            // 
            // digits
            // 
            this.digits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new System.Drawing.Size(240, 240);
            this.digits.TabIndex = 10;
            this.digits.Visible = false;
            // 
            // buttonSales
            // 
            this.buttonSales.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonSales.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonSales.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonSales.Enabled = false;
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new System.Drawing.Point(160, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonSales.Ptr = 741;
            this.buttonSales.Size = new System.Drawing.Size(239, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += new System.EventHandler(this.buttonSales_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(160, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(480, 147);
            this.resultsSearch.TabIndex = 13;
            // 
            // GiftCard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "GiftCard";
            this.Text = "GiftCard";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// No amount check here; ValidatePayment does that when the sale starts.
        /// </summary>
        private void TextAmountOnTextChanged(object sender, EventArgs eventArgs)
        {
            buttonSales.Enabled = !string.IsNullOrEmpty(textAmount.Buffer);  
        }

        /// <summary>
        /// The keypad control edits textAmount because the constructor set it as the keypad's
        /// owner.
        /// </summary>
        protected override bool OnDelete()
        {
            digits.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            digits.OnDigit(digit);
            return true;
        }

        protected override bool OnDecimal()
        {
            digits.OnDecimal();
            return true;
        }

        /// <summary>
        /// Moving the selection raises CurrentChanged, which may fill in a preset amount.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            resultsSearch.OnArrow(keys);
            return true;
        }

        /// <summary>
        /// Same as the end button: setting DialogResult to Cancel closes the modal form.
        /// </summary>
        protected override bool OnEscape()
        {
            buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Alt+F7 runs the same sale path as the sales button and Alt+F8 closes the form; all other
        /// Alt keys are also reported as handled.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7: // 2012-05-23 Shortcut added
                    {
                        var eftTransactionType = OnGift();
                        if (eftTransactionType.OnResults)
                        {
                            LastTransactionData(eftTransactionType.OnCardPay);
                        }
                        break;
                    }
                case Keys.F8: // 2012-05-25 Shortcut added
                    {
                        Close();
                        break;
                    }
            }
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel; 
        }

        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            OnEnter(); 
        }

        private void buttonSales_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) { return; }

            var eftTransactionType = OnGift();
            if (eftTransactionType.OnResults)
            {
                LastTransactionData(eftTransactionType.OnCardPay);   
            }
        }

        /// <summary>
        /// Keeps only the last four characters visible, e.g. "1234567890" gives "******7890"; text
        /// of four characters or fewer is returned unchanged, and null gives an empty string.
        /// </summary>
        private static string MaskCardNumber(object number)
        {
            string text = Convert.ToString(number);
            if (string.IsNullOrEmpty(text) || text.Length <= 4) { return text; }
            return new string('*', text.Length - 4) + text.Substring(text.Length - 4);
        }

        /// <summary>
        /// Recovers the previous terminal transaction after a communication failure and treats it
        /// like a fresh activation response. The stored sequence minus one is asked for, wrapping
        /// below zero, so a sequence of 5 asks for 4 and 0 asks for 9999.
        /// </summary>
        private void LastTransactionData(CardPay cardGift)
        {
            var buffer = Setup.Get("eft.sequence", 0);
            buffer--;
            if (buffer == -1) { buffer = 9999; }

            var wait = Wait.Show("Obrada u toku, molim sačekajte...");

            try
            {
                // A null answer means the terminal has nothing to return, so no payment is made
                // and the form closes with Abort.
                var data = posTerminal.LastTransactionData((ushort)buffer);
                if (data == null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[576], "NEMA INFORMACIJE O POSLEDNJOJ TRANSAKCIJI", textAmount.Location);
                    DialogResult = DialogResult.Abort;
                    return;
                }

                Logger.Log.InfoFormat("ECR mode (GIFT) *LastTransactionData* : AuthorizationCode = {0}, CardType = {1}, TransactionNumber = {2}, CardNumber = {3},TransactionIdentifier = {4}, PAN = {5}, Expiry = {6}, Amount = {7}",
                   data.AuthorizationCode, data.CardType, data.TransactionNumber, data.CardNumber, data.TransactionIdentifier, MaskCardNumber(cardGift.Number), cardGift.Expiry, cardGift.Amount);

                // Built before the flag check so a print manager also exists for refused
                // transactions; the amount comes from the input buffer formatted with two
                // decimals.
                slipReceiptPrintManager = new NonFiscalPrintFactory().Create(host, data, EftTransactionType.Gift, Convert.ToDecimal(textAmount.Buffer, Digits.Local).ToString("0.00", Digits.Local), 0, ((FiscalBase)fiscal).PaperWidth, posTerminal);
                
                // A flag of "04" is handled as a refusal. Status 2 goes to the host, the same code
                // the rejected-transaction exception uses in OnGift, and null fields are replaced
                // with empty strings.
                if (data.TransactionFlag == "04")
                {
                    // 2012-01-05 EFT Transaction struct is changed !
                    host.SetEftTransactionDataReceived
                        (
                        new EftTransactionDataReceived
                        (
                        EftTransactionType.Gift,
                        Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                        paymentType,
                        data.CardType ?? string.Empty,
                        data.CardNumber ?? string.Empty,
                        true,
                        data.TransactionNumber ?? string.Empty,
                        data.AuthorizationCode ?? string.Empty,
                        2,
                        "Gift",
                        data.TransactionIdentifier ?? string.Empty,
                        data
                        ), null, 0L
                        );

                    Message.Show(this, Strings.List[0], Strings.List[576], "ODBIJENO", textAmount.Location);
                    DialogResult = DialogResult.Abort;
                    return;
                }

                // The success path passes the terminal fields as they are, with status 0.
                EftTransactionDataReceived eftTransactionDataReceived = new EftTransactionDataReceived
                            (
                            EftTransactionType.Gift,
                            Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                            paymentType,
                            data.CardType,
                            data.CardNumber,
                            true,
                            data.TransactionNumber,
                            data.AuthorizationCode,
                            0,
                            "Gift",
                            data.TransactionIdentifier ?? string.Empty,
                            data
                            );

                result = new Payment(idPayment, Convert.ToDecimal(textAmount.Buffer, Digits.Local), paymentType, eftTransactionDataReceived);
                result.Name = Strings.List[740] + Convert.ToDecimal(textAmount.Buffer, Digits.Local);
                result.SlipReceiptPrintManager = slipReceiptPrintManager;
                // Closes the dialog; the caller reads the payment through Result.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {

                // Any failure while querying or building the payment ends the same way as a null
                // answer.
                SCO.OnLogger.OnErrorLog("NEMA INFORMACIJE O POSLEDNJOJ TRANSAKCIJI [LastTransactionData]", ex);
                Message.Show(this, Strings.List[0], Strings.List[576], "NEMA INFORMACIJE O POSLEDNJOJ TRANSAKCIJI", textAmount.Location);
                DialogResult = DialogResult.Abort;
                return;
            }
            finally
            {
                // Runs on every path, including the early returns, so the wait window never stays
                // open.
                wait.Hide();
                wait.Close();
            }
        }

        /// <summary>
        /// Steps run in a fixed order: amount checks, barcode entry, barcode parsing, then terminal
        /// activation. Each early exit returns an empty helper. A successful sale also returns an
        /// empty helper and delivers its payment through Result. Only the communication-error path
        /// returns a helper carrying the parsed card.
        /// </summary>
        private IEftTransactionHelper OnGift()
        {
            if (!ValidatePayment()) { return new EftPaymentGiftCardHelper(); }
            if (OnBarCodeGiftCard() == false)
            {
                // A cancelled barcode dialog cancels the whole form.
                OnEscape();
                return new EftPaymentGiftCardHelper();
            }
            var parser = CardPayTorleviksParserFactory.Create(CardPayType.GiftCardTorlevikS);
            CardPay cardGift = null;
            // Only CardBarcodeParserException is caught and logged; cardGift then stays null and
            // the format error is shown with the scanned text.
            try  { cardGift = parser.Parse(BarKod, Convert.ToDecimal(textAmount.Buffer, Digits.Local)); } 
            catch (CardBarcodeParserException ex) 
            {
                Logger.Log.Warn(string.Format("Gift card barcode parsing error. {0}", BarKod), ex);
            }

            if (cardGift == null)
            {
                Message.Show(this, Strings.List[0], "GREŠKA PRILIKOM OBRADE BARKODA KARTICE. POGREŠAN FORMAT", BarKod , textAmount.Location);
                return new EftPaymentGiftCardHelper();
            }

            // The progress window runs for the terminal's transaction timeout on a 0 to 100 scale.
            var waitProgress = WaitProgress.Show(Strings.List[476], textAmount.Location, posTerminal.TransactionTimeout, 0, 100, new Drawing.Point(365, 5), new Drawing.Point(132, 5), Fonts.Bold8, Fonts.Regular8);
            AuthorizationReponse data = null;

            try
            {
                waitProgress.StartUp();
                // The card's own amount is sent, which the parser derived from the barcode and the
                // buffer amount.
                data = posTerminal.Activate(cardGift.Number, cardGift.Expiry, cardGift.Amount);

                if (data != null)
                {
                    Logger.Log.InfoFormat("ECR mode (GIFT): AuthorizationCode = {0}, CardType = {1}, TransactionNumber = {2}, CardNumber = {3},TransactionIdentifier = {4}, PAN = {5}, Expiry = {6}, Amount = {7}", data.AuthorizationCode, data.CardType, data.TransactionNumber, data.CardNumber, data.TransactionIdentifier, MaskCardNumber(cardGift.Number), cardGift.Expiry, cardGift.Amount);
                }

                // Created even when data is null, so the reject print manager is always replaced
                // on this path.
                slipReceiptPrintManager = new NonFiscalPrintFactory().Create(host, data, EftTransactionType.Gift, Convert.ToDecimal(textAmount.Buffer, Digits.Local).ToString("0.00", Digits.Local), 0, ((FiscalBase)fiscal).PaperWidth, posTerminal);

                // A flag of "04" is a refusal: status 2 is reported to the host with null fields
                // replaced by empty strings, and the form closes with Abort.
                if (data != null && data.TransactionFlag == "04")
                {
                    // 2012-01-05 EFT Transaction struct is changed !
                    waitProgress.SpeedUp(); waitProgress.Hide(); waitProgress.Close();
                    host.SetEftTransactionDataReceived
                        (
                        new EftTransactionDataReceived
                        (
                        EftTransactionType.Gift,
                        Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                        paymentType,
                        data.CardType ?? string.Empty,
                        data.CardNumber ?? string.Empty,
                        true,
                        data.TransactionNumber ?? string.Empty,
                        data.AuthorizationCode ?? string.Empty,
                        2,
                        "Gift",
                        data.TransactionIdentifier ?? string.Empty,
                        data
                        ), null, 0L
                        );

                    Message.Show(this, Strings.List[0], Strings.List[576], "ODBIJENO", textAmount.Location);
                    DialogResult = DialogResult.Abort;
                    return new EftPaymentGiftCardHelper();
                }

                // A missing response from the terminal is handled like a terminal error.
                if (data == null)
                {
                    waitProgress.SpeedUp(); waitProgress.Hide(); waitProgress.Close();
                    Message.Show(this, Strings.List[0], Strings.List[477], Strings.List[501], textAmount.Location);
                    DialogResult = DialogResult.Abort;
                    return new EftPaymentGiftCardHelper();
                }
                // Reached only with a non-null response that is not refused; status 0 and the raw
                // terminal fields are used.
                EftTransactionDataReceived eftTransactionDataReceived = new EftTransactionDataReceived
                            (
                            EftTransactionType.Gift,
                            Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                            paymentType,
                            data.CardType,
                            data.CardNumber,
                            true,
                            data.TransactionNumber,
                            data.AuthorizationCode,
                            0,
                            "Gift",
                            data.TransactionIdentifier ?? string.Empty,
                            data
                            );

                result = new Payment(idPayment, Convert.ToDecimal(textAmount.Buffer, Digits.Local), paymentType, eftTransactionDataReceived);
                result.Name = Strings.List[740] + Convert.ToDecimal(textAmount.Buffer, Digits.Local);
                result.SlipReceiptPrintManager = slipReceiptPrintManager;
                // The progress window is closed after the try statement on this path.
                DialogResult = DialogResult.OK;
            }
            catch (PosTerminalEcrApiException ex)
            {
                // Communication errors report status 4, against 2 for refusals and 3 for other
                // terminal errors. This is the only path that returns the card, so the caller can
                // query the last transaction.
                waitProgress.SpeedUp(); waitProgress.Hide(); waitProgress.Close();
                host.SetEftTransactionDataReceived
                    (
                    new EftTransactionDataReceived
                    (
                    EftTransactionType.Gift,
                    Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                    paymentType,
                    "",
                    "",
                    true,
                    "",
                    "",
                    4,
                    "Gift",
                    string.Empty,
                    null
                    ), null, 0L
                    );

                Albeno.Pos.SCO.OnLogger.OnErrorLog("Gift card barcode activation exception error. [PosTerminalEcrApiException]", ex);
                Message.Show(this, Strings.List[0], Strings.List[576], "Došlo je do problema u komunikaciji sa POS terminalom." + Environment.NewLine + "(Sledi štampanje kopije POS transakcije)", textAmount.Location);
                DialogResult = DialogResult.Abort;
                return new EftPaymentGiftCardHelper(cardGift);
            }
            catch (PosTerminalTransactionRejectedException ex)
            {
                // The progress window is hidden here and closed after the try statement; this path
                // returns an empty helper.
                waitProgress.SpeedUp(); waitProgress.Hide();
                host.SetEftTransactionDataReceived
                    (
                    new EftTransactionDataReceived
                    (
                    EftTransactionType.Gift,
                    Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                    paymentType,
                    "",
                    "",
                    true,
                    "",
                    "",
                    2,
                    "Gift",
                    string.Empty,
                    null
                    ), null, 0L
                    );

                Albeno.Pos.SCO.OnLogger.OnErrorLog("Gift card barcode activation exception error. [PosTerminalTransactionRejectedException]", ex);
                Message.Show(this, Strings.List[0], Strings.List[576], Strings.List[575], textAmount.Location);
                DialogResult = DialogResult.Abort;
            }
            catch (PosTerminalException ex)
            {
                // Covers other terminal failures with status 3 and the same terminal error message
                // as a missing response.
                waitProgress.SpeedUp(); waitProgress.Hide();
                host.SetEftTransactionDataReceived
                    (
                    new EftTransactionDataReceived
                    (
                    EftTransactionType.Gift,
                    Convert.ToDecimal(textAmount.Buffer, Digits.Local),
                    paymentType,
                    "",
                    "",
                    true,
                    "",
                    "",
                    3,
                    "Gift",
                    string.Empty,
                    null
                    ), null, 0L
                    );

                Albeno.Pos.SCO.OnLogger.OnErrorLog("Gift card barcode activation exception error. [PosTerminalException]", ex);
                Message.Show(this, Strings.List[0], Strings.List[477], Strings.List[501], textAmount.Location);
                DialogResult = DialogResult.Abort;
            }

            waitProgress.Close();
            return new EftPaymentGiftCardHelper();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: loyalty requirement, zero amount,
        /// printable length, then the 50 to 20000 range. For example, 30 fails the range check and
        /// shows "50.00 - 20000.00" followed by the currency short name.
        /// </summary>
        private bool ValidatePayment()
        {
            
            // When the sector's EFT payment is tied to loyalty, a customer without a registered
            // loyalty card is refused.
            if (host.User.Point.Sector.EftPayment.LoyaltyConditioned && !registeredLoyalty)
            {
                Message.Show(this, Strings.List[0], Strings.List[518], Strings.List[517], textAmount.Location);
                return false;
            }

            var amount = Converter.Convert2Decimal(Convert.ToDecimal(textAmount.Buffer, Digits.Local));
            if (amount == 0)
            {
                string message = string.Format("{0}", Strings.List[744]);
                MessageAlert.Show(this, message);
                return false;
            }
            if (!PaidHeader(amount))
            {
                Message.Show(this, Strings.List[0], Strings.List[331], null, textAmount.Location);                
                return false;
            }

            if (amount < minGiftCardValue || amount > maxGiftCardValue)
            {
                Message.Show(this, Strings.List[2], Strings.List[94], String.Format("{0} - {1} " + host.User.Point.Sector.Unit.CurrencyDisplayShortName, minGiftCardValue.ToString("0.00", Digits.Local), maxGiftCardValue.ToString("0.00", Digits.Local)), textAmount.Location);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Accepts the amount only if its filtered value, printed in the neutral format, has at
        /// most 8 characters; any exception counts as too long.
        /// </summary>
        public bool PaidHeader(decimal amount)
        {
            try
            {
                var value = Fiscals.PaidFilter(amount).ToString(Digits.Neutral);
                return (value.Length <= amountMaximalLength + 3);
            }
            catch
            {

            }
            return false;
        }

        public Payment Result { get { return result; } }
        /// <summary>
        /// Returns the last print manager built, whether or not the activation succeeded.
        /// </summary>
        public INonFiscalPrintManager NonFiscalPrintManagerReject { get { return slipReceiptPrintManager; } }
    }
}
