#region USING_DIRECTIVES

using System;
using System.ComponentModel;
using System.Windows.Forms;

using Drawing = System.Drawing;
using Digits = Albeno.Pos.Formats.Digits;

using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.Devices;
using Albeno.Pos.SCO;
#endregion

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Dialog of a card payment on the payment terminal: the cashier picks a sale or, where the
    /// terminal grants them, a sale in instalments, keeps or changes the amount (the rest to pay),
    /// and the terminal authorizes it. DialogResult is OK only when Result holds the payment; a
    /// declined or failed authorization is written to the till's EFT log (status 2 declined, 3
    /// terminal error, 4 communication error) and leaves Result null. When the terminal could not
    /// answer, the cashier may confirm a sale the terminal approved by hand: the payment then
    /// carries the manual marker as its authorization number, so it is never voided on the terminal.
    /// </summary>
    internal class EftPayment : Base
    {
        private const string ManualAuthorization = "RUČNO!";

        private readonly Host host;
        private readonly IPosTerminal posTerminal;
        private readonly decimal amount;
        private readonly IPaymentValidator paymentValidator;
        private readonly bool registeredLoyalty;
        private readonly IFiscal printer;

        /// <summary>
        /// Integer digits the payment may have (the fiscal header's width).
        /// </summary>
        private readonly int paidHeader;

        /// <summary>
        /// The kinds of card payment. Ptr 1 is a sale, Ptr 2 a sale in instalments.
        /// </summary>
        private ResultCollection results = new ResultCollection();
        private Controls.Results resultsSearch;
        private Payment result;

        private IContainer components;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.TextInput textAmount;
        private Albeno.Pos.UI.Controls.Digits digits;
        private Albeno.Pos.UI.Controls.Button buttonSales;

        public EftPayment(Host host, IPosTerminal posTerminal, decimal amount, IPaymentValidator paymentValidator, int paidHeader, bool registeredLoyalty, IFiscal printer)
        {
            this.host = host;
            this.posTerminal = posTerminal;
            this.amount = amount;
            this.paymentValidator = paymentValidator;
            this.paidHeader = paidHeader;
            this.registeredLoyalty = registeredLoyalty;
            this.printer = printer;

            InitializeComponent();

            if (!Touch)
            {
                buttonEnd.Visible = digits.Visible = false;
            }

            textAmount.Title = Strings.List[475];
            textAmount.Message = Strings.List[472];
            digits.Owner = textAmount;

            results.Add(new Result(1, 1, new EftPaymentSalesHelper().Header.ToUpper(), string.Empty, new object[] { null }));
            if (posTerminal != null && posTerminal.InstallmentsCapability)
            {
                results.Add(new Result(2, 2, new EftPaymentCreditHelper().Header.ToUpper(), string.Empty, new object[] { null }));
            }
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
            resultsSearch.List = results;
            resultsSearch.Select(0);

            // The rest to pay is offered; the cashier may pay less by card.
            if (amount > 0)
            {
                textAmount.Buffer = amount.ToString("0.00", Digits.Local);
            }
        }

        public Payment Result { get { return result; } }

        /// <summary>
        /// Self-checkout: authorizes the whole total as a sale without any dialog. Returns an empty
        /// text when Result holds the payment, otherwise the reason for the buyer's screen.
        /// </summary>
        public string SaleSCO(decimal total)
        {
            string message;
            IEftTransactionHelper helper = Authorize(total, new EftPaymentSalesHelper(true), false, out message);
            if (helper.OnResults && result != null)
            {
                return string.Empty;
            }
            return string.IsNullOrEmpty(message) ? Strings.List[913] : message;
        }

        /// <summary>
        /// Sale (or instalments) of the amount entered: checks it, then authorizes it.
        /// </summary>
        private void OnSale()
        {
            decimal value;
            if (!ValidatePayment(out value))
            {
                return;
            }

            IEftTransactionHelper helper = new EftPaymentSalesHelper(true);
            if (resultsSearch.Current >= 0 && results[resultsSearch.Current].Ptr == 2)
            {
                helper = OnInstallments();
                if (!helper.OnResults)
                {
                    return;
                }
            }

            string message;
            helper = Authorize(value, helper, true, out message);
            if (helper.OnResults && result != null)
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Asks for the number of instalments.
        /// </summary>
        private IEftTransactionHelper OnInstallments()
        {
            TextDialog dialog = new TextDialog(new EftPaymentCreditHelper().Header.ToUpper(), Strings.List[472]);
            dialog.Password = false;
            dialog.Keyboard = KeyboardType.Numeric;
            dialog.SetInputLengthRange(1, 2);
            dialog.ShowDialog(this);
            int installments;
            if (dialog.DialogResult == DialogResult.OK && int.TryParse(dialog.DialogText, out installments) && installments > 0)
            {
                return new EftPaymentCreditHelper(installments);
            }
            return new EftPaymentCreditHelper();
        }

        /// <summary>
        /// Sends the authorization to the terminal and builds Result from its approval. With
        /// showMessages the cashier is told the outcome; without (self-checkout) the outcome is only
        /// returned in message.
        /// </summary>
        private IEftTransactionHelper Authorize(decimal value, IEftTransactionHelper helper, bool showMessages, out string message)
        {
            message = string.Empty;
            result = null;
            EftTransactionType transactionType = helper.Installments > 0 ? EftTransactionType.SalesInstallments : EftTransactionType.Sale;
            string valueText = value.ToString("0.00", Digits.Local);

            WaitProgress waitProgress = null;
            if (showMessages)
            {
                waitProgress = WaitProgress.Show(Strings.List[476], textAmount.Location, posTerminal.TransactionTimeout, 0, 100, new Drawing.Point(365, 5), new Drawing.Point(132, 5), Fonts.Bold8, Fonts.Regular8);
                waitProgress.StartUp();
            }

            try
            {
                AuthorizationReponse data = helper.Installments > 0 ? posTerminal.Authorize(value, helper.Installments) : posTerminal.Authorize(value);
                CloseWait(waitProgress);

                if (data == null)
                {
                    throw new PosTerminalException(Strings.List[913]);
                }

                Logger.Log.InfoFormat("ECR mode ({0}): AuthorizationCode = {1}, CardType = {2}, TransactionNumber = {3}, TransactionIdentifier = {4}, TransactionFlag = {5}, Amount = {6}",
                    transactionType, data.AuthorizationCode, data.CardType, data.TransactionNumber, data.TransactionIdentifier, data.TransactionFlag, valueText);

                if (EftPaymentProtocolExceptionMessageParser.RejectTransaction(data.TransactionFlag))
                {
                    host.SetEftTransactionDataReceived(new EftTransactionDataReceived(transactionType, value, PaymentType.Card, data.CardType ?? string.Empty, data.CardNumber ?? string.Empty, true,
                        data.TransactionNumber ?? string.Empty, data.AuthorizationCode ?? string.Empty, 2, helper.Header, data.TransactionIdentifier ?? string.Empty, data), null, 0L);
                    message = EftPaymentProtocolExceptionMessageParser.RejectTransactionInfo(data.TransactionFlag);
                    if (showMessages)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[576], message, textAmount.Location);
                    }
                    return new EftPaymentSalesHelper(message);
                }

                EftPaymentHelper paymentHelper = new EftPaymentHelper(host);
                paymentHelper.GetPayment(data);
                EftTransactionDataReceived eftTransactionDataReceived = new EftTransactionDataReceived(transactionType, value, paymentHelper.GetPaymentType, data.CardType, data.CardNumber, true,
                    data.TransactionNumber, data.AuthorizationCode, 0, helper.Header, data.TransactionIdentifier ?? string.Empty, data);

                result = new Payment(paymentHelper.GetPaymentID, value, paymentHelper.GetPaymentType, eftTransactionDataReceived);
                result.Name = Strings.List[475] + paymentHelper.GetPaymentName;
                result.Tags = Tags(data.CardNumber, data.AuthorizationCode);
                result.SlipReceiptPrintManager = new NonFiscalPrintFactory().Create(host, data, transactionType, valueText, helper.Installments, ((FiscalBase)printer).PaperWidth, posTerminal);
                return helper;
            }
            catch (PosTerminalEcrApiException ex)
            {
                CloseWait(waitProgress);
                host.SetEftTransactionDataReceived(new EftTransactionDataReceived(transactionType, value, PaymentType.Card, "", "", true, "", "", 4, helper.Header, string.Empty, null), null, 0L);
                Albeno.Pos.SCO.OnLogger.OnErrorLog("Card payment error. [PosTerminalEcrApiException]", ex);
                message = EftPaymentProtocolExceptionMessageParser.GetMessage(ex.Message);
            }
            catch (PosTerminalTransactionRejectedException ex)
            {
                CloseWait(waitProgress);
                host.SetEftTransactionDataReceived(new EftTransactionDataReceived(transactionType, value, PaymentType.Card, "", "", true, "", "", 2, helper.Header, string.Empty, null), null, 0L);
                Albeno.Pos.SCO.OnLogger.OnErrorLog("Card payment declined. [PosTerminalTransactionRejectedException]", ex);
                message = Strings.List[575];
                if (showMessages)
                {
                    Message.Show(this, Strings.List[0], Strings.List[576], message, textAmount.Location);
                }
                return new EftPaymentSalesHelper(message);
            }
            catch (PosTerminalException ex)
            {
                CloseWait(waitProgress);
                host.SetEftTransactionDataReceived(new EftTransactionDataReceived(transactionType, value, PaymentType.Card, "", "", true, "", "", 3, helper.Header, string.Empty, null), null, 0L);
                Albeno.Pos.SCO.OnLogger.OnErrorLog("Card payment error. [PosTerminalException]", ex);
                message = EftPaymentProtocolExceptionMessageParser.GetMessage(ex.Message);
            }

            // The terminal gave no answer: the sale may still have been approved on it.
            if (showMessages)
            {
                Message.Show(this, Strings.List[0], Strings.List[477], message, textAmount.Location);
                if (OnManual(value, transactionType, helper))
                {
                    return helper;
                }
            }
            return new EftPaymentSalesHelper(message);
        }

        /// <summary>
        /// The cashier confirms a sale the terminal approved although it could not answer, and
        /// picks its card type.
        /// </summary>
        private bool OnManual(decimal value, EftTransactionType transactionType, IEftTransactionHelper helper)
        {
            if (!Permit.Show(this, "Da li je transakcija odobrena na POS terminalu?", "Ručna potvrda transakcije"))
            {
                return false;
            }
            using (EftPaymentManual manual = new EftPaymentManual(host.User.Point.Sector))
            {
                manual.ShowDialog(this);
                Albeno.Pos.Hosts.PaymentMethod method = manual.GetPaymentMethod;
                if (method == null)
                {
                    return false;
                }
                EftTransactionDataReceived eftTransactionDataReceived = new EftTransactionDataReceived(transactionType, value, method.Fiscal, string.Empty, string.Empty, false,
                    string.Empty, ManualAuthorization, 0, helper.Header, string.Empty, null);
                result = new Payment(method.Id, value, method.Fiscal, eftTransactionDataReceived);
                result.Name = Strings.List[475] + "  (" + ManualAuthorization + ")";
                result.Tags = Tags(string.Empty, ManualAuthorization);
                return true;
            }
        }

        /// <summary>
        /// The EFT payment's tags, with the card number in 827 and the authorization number in 3486
        /// (what voiding the payment on the terminal reads back).
        /// </summary>
        private Payment.TagCollection Tags(string cardNumber, string authorizationCode)
        {
            Payment.TagCollection tags = new Payment.TagCollection(host.User.Point.Sector.EftPayment.Tags);
            foreach (Payment.Tag tag in tags)
            {
                switch (tag.Ptr.Ptr)
                {
                    case 827:
                        tag.Buffer = cardNumber ?? string.Empty;
                        break;
                    case 3486:
                        tag.Buffer = authorizationCode ?? string.Empty;
                        break;
                }
            }
            return tags;
        }

        private static void CloseWait(WaitProgress waitProgress)
        {
            if (waitProgress != null && !waitProgress.IsDisposed)
            {
                waitProgress.SpeedUp();
                waitProgress.Hide();
                waitProgress.Close();
            }
        }

        private bool ValidatePayment(out decimal value)
        {
            value = 0;
            if (host.User.Point.Sector.EftPayment.LoyaltyConditioned && !registeredLoyalty)
            {
                Message.Show(this, Strings.List[0], Strings.List[518], Strings.List[517], textAmount.Location);
                return false;
            }
            try
            {
                value = Converter.Convert2Decimal(Convert.ToDecimal(textAmount.Buffer, Digits.Local));
            }
            catch
            {
                value = 0;
            }
            if (value <= 0)
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94], textAmount.Location);
                return false;
            }
            if (!PaidHeader(value))
            {
                Message.Show(this, Strings.List[0], Strings.List[331], null, textAmount.Location);
                return false;
            }
            if (!paymentValidator.ValidateCashback(host.User.Point.Sector.EftPayment, value))
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[95], textAmount.Location);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The filtered amount must fit the fiscal header: paidHeader integer digits, a separator
        /// and two decimals.
        /// </summary>
        public bool PaidHeader(decimal value)
        {
            try
            {
                return Fiscals.PaidFilter(value).ToString(Digits.Neutral).Length <= paidHeader + 3;
            }
            catch
            {
            }
            return false;
        }

        protected override bool OnEnter()
        {
            OnSale();
            return true;
        }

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

        protected override bool OnArrow(Keys keys)
        {
            resultsSearch.OnArrow(keys);
            return true;
        }

        protected override bool OnEscape()
        {
            buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }

        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7:
                    OnSale();
                    break;
                case Keys.F8:
                    buttonEnd_Clicked(this, EventArgs.Empty);
                    break;
            }
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonSales_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) { return; }
            OnSale();
        }

        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            OnSale();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.textAmount.Keyboard = KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 191);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 10;
            this.textAmount.MinimalLength = 1;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new System.Drawing.Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += new System.EventHandler(this.textAmount_EditsEnter);
            // 
            // digits
            // 
            this.digits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new System.Drawing.Size(240, 240);
            this.digits.TabIndex = 10;
            // 
            // buttonSales
            // 
            this.buttonSales.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonSales.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonSales.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new System.Drawing.Point(160, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonSales.Ptr = 475;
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
            // EftPayment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "EftPayment";
            this.Text = "EftPayment";
            this.ResumeLayout(false);

        }
    }
}
