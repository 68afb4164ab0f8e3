/*
 * Takes an amount for an instant payment, reads a QR code, and sends a RequestToPay call through
 * InstantPaymentHelper. The QR code comes either from a serial reader through OnBuffer or, after
 * the scan button is pressed, from keystrokes. The scope field gates input: in Amount scope the
 * keys, digits and Enter edit the amount text, and in Code scope keystrokes are collected into a
 * QR string. ValidatePayment guards both the scan button and the request. The converted response
 * is printed as a slip or built into a slip document. On success a Payment with tags and a slip
 * manager is kept for GetInstantPayment and DialogResult becomes OK, while failures end with Abort
 * and Escape with Cancel.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Albeno.Pos.Devices;
    using System.Collections.Generic;
    using InstantPaymentHelperUtil;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using Point = System.Drawing.Point;

    /// <summary>
    /// INSTANT PLAĆANJE
    /// </summary>
    internal class InstantPayment : Base
    {
       /// <summary>
        /// Scope Type Enum
        /// </summary>
        private enum ScopeType
        {
            Amount,
            Code
        };

        /// <summary>
        /// Used for Scope state logic
        /// </summary>
        private InstantPayment.ScopeType scope;

        /// <summary>
        /// host instance
        /// </summary>
        private readonly Albeno.Pos.Hosts.Host host;

        /// <summary>
        /// Total amount for instant payment reference
        /// </summary>
        private readonly decimal totalAmount;

        /// <summary>
        /// Payment validator instance
        /// </summary>
        private readonly IPaymentValidator paymentValidator;

        /// <summary>
        /// Amount max length reference
        /// </summary>
        private readonly int amountMaximalLength;

        /// <summary>
        /// Payment Instant instance object property
        /// </summary>
        private Payment instantPayment;

        /// <summary>
        /// QRCode buffer container
        /// </summary>
        private string QRCode;

        /// <summary>
        /// Instance of whether client hase loyalty card or not
        /// </summary>
        private readonly bool registeredLoyalty;

        /*
         * BEGINING: INSTANT PLAĆANJE
        */
        private int paperWidth = 30;
        /// <summary>
        /// Stays true unless the configuration reports no QR reader; while true, scanned codes
        /// arrive through OnBuffer and the scan button stays hidden; while false, the operator
        /// presses the button and OnKeyPress parses the keystrokes.
        /// </summary>
        private bool isSerialPortReader = true;
        /// <summary>
        /// BarCode variables
        /// </summary>
        private System.DateTime _lastKeystroke = new System.DateTime(0);
        /// <summary>
        /// Characters gathered in Code scope; together with _lastKeystroke it splits input into
        /// codes, because a pause of more than 100 ms between keys starts a new code.
        /// </summary>
        private List<char> _barcode = new List<char>(256);
        /*
         * ENDING: INSTANT PLAĆANJE
        */

        private Albeno.Pos.Devices.IFiscal fiscal;

        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonQRCode;
        /// <summary>
        /// When set, OnBuffer hands every incoming buffer to this form instead of treating it as a
        /// QR code.
        /// </summary>
        private Base buffer;

        /// <summary>
        /// UI container
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Albeno.Pos.UI.Controls.TextInput textAmount;
        private Albeno.Pos.UI.Controls.Digits digits;

        /// <summary>
        /// Initializes a new instance of the InstantPayment class
        /// </summary>
        public InstantPayment(Albeno.Pos.Hosts.Host host, decimal totalAmount, IPaymentValidator paymentValidator, bool registeredLoyalty,
            Albeno.Pos.Devices.IFiscal printer)
        {
            /*
             * Parameters initialization
             */
            this.host = host;
            // The total serves two purposes: OnEnter uses it as the default amount, and
            // ValidatePayment uses it as the threshold above which the cashback check applies.
            this.totalAmount = totalAmount;
            this.paymentValidator = paymentValidator;
            // Equals the designer's MaximalLength for textAmount; PaidHeader allows three more
            // characters, so the filtered amount text may be at most 13 long.
            this.amountMaximalLength = 10;

            /*
             * UI initialization
             */
            this.InitializeComponent();
            this.registeredLoyalty = registeredLoyalty;

            // This device prints the slips for refused transactions and is the one SkipDocument
            // inspects; slips for successful transactions are only built here, not printed.
            fiscal = printer;

            try
            {
                // PaperWidth exists only on FiscalBase, so a failed cast or a null printer falls
                // back to 30 columns; Center, FormatLine and the separator lines all depend on
                // this width.
                paperWidth = ((Albeno.Pos.Devices.FiscalBase)fiscal).PaperWidth;
            }
            catch { paperWidth = 30; }
            this.scope = ScopeType.Amount;
            // Without touch input the end button and the keypad are hidden; Escape still cancels
            // through OnEscape.
            if (Base.Touch == false)
            {
                this.buttonEnd.Visible = this.digits.Visible = false;
            }

            // 2018-02-04 QRCode reading sekvence
            this.textAmount.Title = "Instant plaćanje";
            this.textAmount.Message = "Unesite iznos za instant plaćanje";
            // Overrides the designer value of 3 so that an empty buffer is accepted, which lets
            // OnEnter fill in the total.
            this.textAmount.MinimalLength = 0;
            // Makes the on-screen keypad write into the amount input.
            this.digits.Owner = this.textAmount;
            this.textAmount.TextChanged += new System.EventHandler(TextAmountOnTextChanged);

            /*
             * INSTANT PLAĆANJE			
             */
            try
            {
                Albeno.Pos.Configuration.IPosConfiguration configuration =
                    new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Get();

                // Button mode is entered only when ReaderQR is null; if reading the configuration
                // throws, the catch below leaves serial mode on with the button hidden.
                if (configuration.ReaderQR == null)
                {
                    this.isSerialPortReader = false;

                    this.buttonQRCode.Visible = true;
                    this.buttonQRCode.Click += new System.EventHandler(buttonOnQRCode_Click);
                }
            }
            catch { }
        }

        private void buttonOnQRCode_Click(object sender, EventArgs e)
        {
            if (this.DesignMode == true)
            {
                return;
            }

            decimal amount = 0;
            try
            {
                // Empty or unparsable text raises an exception and is treated as zero, so the
                // operator is warned instead of the scope switching.
                amount = Convert.ToDecimal(this.textAmount.Buffer, Albeno.Pos.Formats.Digits.Local);
            }
            catch { amount = 0; }
            if (amount == 0)
            {
                Message.Show(this, Strings.List[00],
                    "Niste uneli iznos za instant plaćanje",
                     null, this.textAmount.Location);

                return;
            }

            // A failed validation leaves the form in Amount scope so that the amount can be
            // corrected.
            if (ValidatePayment() == false)
                return;

            // In Code scope OnKeyPress collects scanner characters, and OnDigit and OnDelete stop
            // editing, so the amount is locked while the code is read.
            scope = ScopeType.Code;
            this.textAmount.Enabled = false;
            this.digits.Enabled = false;
            // Repaints so that the banner switches to the scan prompt showing the amount.
            this.Invalidate();
        }

        /// <summary>
        /// Handles the buffer
        /// </summary>
        /// <param name="buffer">The buffer to test</param>
        public override void OnBuffer(string buffer)
        {
            try
            {
                // While no child form is set, the buffer is taken as a QR code; a code that
                // arrives while another is still pending (QRCode not empty) is ignored.
                if (this.buffer == null)
                {
                    /*
                     * Transaction on checking payment
                     */
                    if (string.IsNullOrEmpty(this.QRCode))
                    {
                        this.QRCode = buffer;

                        /*
                         * Make instant payment inquiry
                         */
                        this.InstantPaymentRequest();
                    }
                }
                else
                {
                    // A child form, when present, gets every buffer unchanged.
                    this.buffer.OnBuffer(buffer);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the request path is shown to the operator and logged with the
                // IPS error marker instead of propagating to the caller.
                MessageAlert.Show(this, "Greška prilikom obrade IPS transakcije" + Environment.NewLine + ex.Message);
                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("#IPS_ERROR# " +
                        "GREšKA PRILIKOM OBRADE PODATAKA TRANSAKCIJE - INSTANT PLAćANJE"
                        + ex.Message);
                }
            }
        }

        /// <summary>
        /// Renders this control
        /// </summary>
        /// <param name="e">The information used to paint</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Point point = this.textAmount.Location;
            // The banner sits 100 px above the amount input and is 75 px high; with the input at
            // (160,180) and 480 wide it becomes (160,80,480,75).
            Rectangle rectangle = new Rectangle(point.X, textAmount.Location.Y - 100,
                textAmount.Width, 75);

            e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.DimGray, rectangle);

            // Inset by one pixel on every side so that the fill leaves the DimGray border visible.
            Rectangle rectangle2 = new Rectangle(rectangle.X + 1, rectangle.Y + 1,
                rectangle.Width - 2, rectangle.Height - 2);
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(164, 169, 160))
                , rectangle2);

            // In serial reader mode the prompt does not depend on scope, because the scan can
            // arrive at any time.
            if (isSerialPortReader)
            {
                e.Graphics.DrawString("KADA UNESETE ŽELJENI IZNOS INSTANT PLAĆANJA" + Environment.NewLine +
                    "SKENIRAJTE QR - KOD", Albeno.Pos.UI.Graphics.Fonts.Bold10,
                    Albeno.Pos.UI.Graphics.Brushes.GrayDarker, rectangle2, Albeno.Pos.UI.Graphics.Formats.Center);
                return;
            }

            // Button mode before the scan button is pressed: tells the operator to press it after
            // entering the amount.
            if ((this.scope == ScopeType.Amount))
            {
                e.Graphics.DrawString("KADA UNESETE ŽELJENI IZNOS INSTANT PLAĆANJA" + Environment.NewLine +
                    "PRITISNITE TASTER 'SKENIRANJE'" + Environment.NewLine +
                    "I SKENIRAJTE QR - KOD", Albeno.Pos.UI.Graphics.Fonts.Bold10, 
                    Albeno.Pos.UI.Graphics.Brushes.GrayDarker, rectangle2, Albeno.Pos.UI.Graphics.Formats.Center);
                return;
            }

            decimal amount = 0;
            try
            {
                // In Code scope the banner repeats the amount being charged; unparsable text shows
                // as 0.
                amount = Convert.ToDecimal(this.textAmount.Buffer, Albeno.Pos.Formats.Digits.Local);
            }
            catch { amount = 0; }
            e.Graphics.DrawString("SKENIRAJTE QR - KOD" + Environment.NewLine +
                "IZNOS ZA PLAĆANJE: " +
                amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                 Albeno.Pos.UI.Graphics.Fonts.Bold10,
                 Albeno.Pos.UI.Graphics.Brushes.GrayDarker, rectangle2, Albeno.Pos.UI.Graphics.Formats.Center);
        }

        /// <summary>
        /// Disposes resources
        /// </summary>
        /// <param name="disposing">Value indicating whether to dispose all resources</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the rest goes to the base.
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
            this.buttonQRCode = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(412, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(226, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // textAmount
            // 
            this.textAmount.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.textAmount.Keyboard = KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 180);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 10;
            this.textAmount.MinimalLength = 3;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new System.Drawing.Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += new System.EventHandler(this.textAmount_EditsEnter);
            // 
            // digits
            // 
            this.digits.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new System.Drawing.Size(240, 240);
            this.digits.TabIndex = 10;
            // 
            // buttonQRCode
            // 
            this.buttonQRCode.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonQRCode.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            this.buttonQRCode.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonQRCode.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonQRCode.Location = new System.Drawing.Point(160, 0);
            this.buttonQRCode.Name = "buttonQRCode";
            this.buttonQRCode.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonQRCode.Ptr = 835;
            this.buttonQRCode.Size = new System.Drawing.Size(226, 40);
            this.buttonQRCode.TabIndex = 11;
            this.buttonQRCode.Visible = false;
            // 
            // InstantPayment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.buttonQRCode);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "InstantPayment";
            this.Text = "InstantPayment";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Handles key press
        /// </summary>
        /// <param name="e">The information used to handle key press</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // No key handling in the designer.
            if (this.DesignMode == true)
            {
                return;
            }

            // In Amount scope keys go to the base form so that the amount is typed as usual.
            if (this.scope == ScopeType.Amount)
            {
                /*
                 * Handling key press like a regular keyboard
                 */
                base.OnKeyPress(e);
                return;
            }

            /* 
             * Logic scanning QRCode*/
            if ((DateTime.Now - _lastKeystroke).TotalMilliseconds > 100)
            {
                // A gap of more than 100 ms since the previous key means a new code has started,
                // so leftovers from earlier input are dropped.
                _barcode.Clear();
            }
            _barcode.Add(e.KeyChar);
            _lastKeystroke = DateTime.Now;

            // A carriage return ends the code; it stays in the string and is removed later by Trim
            // when the request is sent.
            if (e.KeyChar == '\r' && _barcode.Count > 0)
            {
                // barcode is complete
                string QRCodeLocal = new string(_barcode.ToArray());
                // Unlike OnBuffer, this path replaces any pending code before starting the
                // request.
                this.QRCode = QRCodeLocal;

                _barcode.Clear();

                /*
                 * Make instant payment inquiry
                 */
                this.InstantPaymentRequest();
            }
        }

        /// <summary>
        /// Apart from the designer guard this handler does nothing, so typing does not change the
        /// scope or the banner.
        /// </summary>
        private void TextAmountOnTextChanged(object sender, EventArgs eventArgs)
        {
            if (this.DesignMode == true)
            {
                return;
            }
        }

        /// <summary>
        /// Returning true marks the key as consumed in Amount scope; false leaves it to the base
        /// form, so deletes cannot edit the amount in Code scope.
        /// </summary>
        protected override bool OnDelete()
        {
            if (this.scope == ScopeType.Amount)
            {
                this.digits.OnDelete();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Digits edit the amount only in Amount scope; in Code scope false is returned and they
        /// are not applied to the amount.
        /// </summary>
        protected override bool OnDigit(char digit)
        {
            if (this.scope == ScopeType.Amount)
            {
                this.digits.OnDigit(digit);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwards the decimal separator in every scope and always reports it as handled.
        /// </summary>
        protected override bool OnDecimal()
        {
            this.digits.OnDecimal();
            return true;
        }

        /// <summary>
        /// Enter on an empty amount fills in the total, e.g. 1234.5 becomes "1234.50" with the
        /// local separator; a non-empty amount returns false and is left to the base form.
        /// </summary>
        protected override bool OnEnter()
        {
            if (this.scope == ScopeType.Amount && string.IsNullOrEmpty(this.textAmount.Buffer) == true)
            {
                this.digits.OnPacket(this.totalAmount.ToString("0.00", Albeno.Pos.Formats.Digits.Local));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Escape behaves like the end button and closes with Cancel.
        /// </summary>
        protected override bool OnEscape()
        {
            buttonEnd_Clicked(this, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Cancel is the only result this button produces; no payment is created.
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Enter pressed inside the text input takes the same path as the form-level Enter.
        /// </summary>
        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        // Executed automatically after QRCode read
        InstantPaymentHelperUtil.InstantPaymentHelper.RequestPayResponse respRequestPay = null;
        /// <summary>
        /// Runs once a QR code is stored. It validates, builds the terminal, merchant, ECR, date
        /// and transaction identifiers, and calls the service while a wait view is shown. It then
        /// either prints refusal slips and aborts, or builds the payment and returns OK. QRCode is
        /// cleared on every exit except a thrown request, so the next scan is accepted.
        /// </summary>
        private void InstantPaymentRequest()
        {
            // Starts empty; the success path replaces it with the built slip, whose Document
            // becomes the payment's slip receipt.
            ErrorStringCollection error = new ErrorStringCollection(null, null);

            if (string.IsNullOrEmpty(this.QRCode))
                return;

            if (this.ValidatePayment() == false)
            {
                // Clearing the code lets the next scan start a new attempt after the operator
                // corrects the amount.
                this.QRCode = string.Empty;
                return;
            }

            // TBTID
            string terminalID = this.host.User.Point.EftTerminalTID;

            // TBMID
            int sectorIDLocal = this.host.User.Point.Sector.Id;
            // The sector id is padded to four digits, e.g. sector 12 gives "MSMP0012".
            string merchantID = "MSMP" + sectorIDLocal.ToString("D4");

            // TbECR
            int posPomLocal = 0;
            int posLocal = 0;

            posPomLocal = this.host.PosNumber;
            posLocal = posPomLocal;
            // One- and two-digit POS numbers are used as is; longer ones are reduced to a short
            // ECR number.
            if (posPomLocal.ToString().Length > 2)
            {
                if (posPomLocal.ToString().Length == 3)
                {
                    // Three-digit numbers lose ten, e.g. 123 becomes 113.
                    posLocal = posPomLocal - 10;
                }
                else
                {
                    // Every occurrence of the sector id is removed, e.g. sector 12 and POS 1203
                    // leave "03", which parses to 3.
                    string posRestLocal = posPomLocal.ToString().Replace(sectorIDLocal.ToString(),"");
                    if (posRestLocal.Length == 0)
                    {
                        // The number is only repeats of the sector id, so just the leading one is dropped.
                        posRestLocal = posPomLocal.ToString().Substring(sectorIDLocal.ToString().Length);
                    }
                    // int.Parse throws on non-digit leftovers; the exception is caught in OnBuffer
                    // when the request started there.
                    posLocal = int.Parse(posRestLocal);
                }
            }         

            // Four-digit sector plus two-digit ECR, e.g. sector 12 and ECR 3 give "001203".
            string identifierUnique = sectorIDLocal.ToString("D4") + posLocal.ToString("D2");

            // TBDatumVreme
            string dateTimeActual = System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff");

            // TBTranID
            ISequencer instantPaymentMStartPersister = new InstantPaymentMStartPersister();
            ISequencerGenerate sequenceGeneratorObj = new SequenceGenerator(instantPaymentMStartPersister);

            // The persister-backed sequencer supplies the next transaction number, padded to six
            // digits, e.g. 42 becomes "000042".
            int transactionIdPom = sequenceGeneratorObj.Next();
            string transactionID = transactionIdPom.ToString("D6");

            // Amount
            decimal amount = 
                Convert.ToDecimal(this.textAmount.Buffer, Albeno.Pos.Formats.Digits.Local);

            int SecondsInstantPaymentTextBoxTimeoutWaitResult = 0;
            try
            {
                // The timeout in seconds comes from the sector point's static items; if the lookup
                // throws, 30 is used. It drives both the wait bar and the service timeout.
                SecondsInstantPaymentTextBoxTimeoutWaitResult = 
                    this.host.User.Point.StaticItems.GetInteger(
                        StaticItemType.InstantPaymentServiceTimeout);
            }
            catch { SecondsInstantPaymentTextBoxTimeoutWaitResult = 30; }

            WaitProgress waitProgressView = null;

            /*
             * Start wait 
             */
            waitProgressView = WaitProgress.Show(
                "Obrada skeniranog QR koda je u toku....molim sačekajte...",
                this.textAmount.Location,
                SecondsInstantPaymentTextBoxTimeoutWaitResult,
                0,
                100,
                new Point(365, 5),
                new Point(132, 5),
                Albeno.Pos.UI.Graphics.Fonts.Bold8,
                Albeno.Pos.UI.Graphics.Fonts.Regular8);

            // The wait view must be running before the blocking service call so that the operator
            // sees progress.
            waitProgressView.StartUp();

            if (Logger.Log.IsInfoEnabled == true)
            {
                Logger.Log.InfoFormat("Instant payment RequestToPay (TBTID = {0}, TBMID = {1}, TBECR = {2}, DATE = {3}, TBTRANID = {4}, amount = {5}, QR = {6}).",
                    terminalID,
                    merchantID,
                    identifierUnique,
                    dateTimeActual,
                    transactionID,
                    amount,
                    this.QRCode);
            }

            try
            {
                //terminal -> service timeout
                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("Setting timeout on RequestToPay (timeout = {0})",
                        SecondsInstantPaymentTextBoxTimeoutWaitResult);
                }

                // The service address is static item 6576 of the till's database.
                InstantPaymentHelperUtil.InstantPaymentHelper.InitializePaths(false, this.host.ConnectionString);

                // The helper expects milliseconds, so 30 seconds becomes 30000.
                InstantPaymentHelperUtil.InstantPaymentHelper.SetTimeout(
                    SecondsInstantPaymentTextBoxTimeoutWaitResult * 1000);

                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("Timeout on RequestToPay set OK");
                }

                //instant payment request
                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("Calling RequestToPay method");
                }


                // The timestamp is parsed back from the same string and format, so the request and
                // the slip carry the same value down to the millisecond; Trim removes the carriage
                // return left by keyboard scanning.
                respRequestPay =
                    InstantPaymentHelperUtil.InstantPaymentHelper.RequestToPay(
                    terminalID,
                    merchantID,
                    identifierUnique,
                    System.DateTime.ParseExact(dateTimeActual, "dd.MM.yyyy HH:mm:ss.fff", null),
                    transactionID,
                    amount,
                    this.QRCode.Trim());

                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("Call RequestToPay method ended");
                }

            }
            catch (Exception ex)
            {

                // The wait view is closed before the alert so that it does not stay on screen
                // behind the message.
                waitProgressView.SpeedUp();

                waitProgressView.Hide();

                waitProgressView.Close();

                MessageAlert.Show(this, "Transakcija nije izvršena /sistemska greška/".ToUpper() + Environment.NewLine + Environment.NewLine + ex.Message);

                // A thrown service call ends with Abort, and no slip is printed for it.
                this.DialogResult = DialogResult.Abort;
                return;
            }

            /* 
             * converting response
             */
            InstantPaymentResponse response = InstantPaymentConverter.ConvertAuthorisation(respRequestPay);

            // The wait view is closed only after the response has been converted, since the
            // conversion follows the call in the same flow.
            waitProgressView.SpeedUp();

            waitProgressView.Hide();

            waitProgressView.Close();

            if (response.IsOK == false)
            {
                /*
                 * INSTANT PLAĆANJE
                 * Debug
                 */
                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("Instant payment response (IsOK = {0}, ErrorMessage = {1}, httpStatusCode = {2}).",
                        response.IsOK,
                        response.ErrorMessage,
                        response.httpStatusCode);
                }

                // Clearing the code before printing lets a later scan start over if the dialog
                // remains open.
                this.QRCode = string.Empty;

                try
                {
                    // Two copies of the refusal slip are printed on the real printer; a print
                    // failure is only logged, together with the amount, time and TID, and does not
                    // stop the abort.
                    this.Print(response, amount, dateTimeActual, 2,
                        terminalID, fiscal);
                }
                catch (Exception excPrint)
                {
                    Albeno.Pos.Logger.Log.Info(
                        "#IPS_ERROR# " +
                        "Print Slip times 1 (e02)" + excPrint.Message);

                    Albeno.Pos.Logger.Log.Info("amount (e02)" + amount.ToString());
                    Albeno.Pos.Logger.Log.Info("TBDatumVreme (e02)" + dateTimeActual);
                    Albeno.Pos.Logger.Log.Info("TBTID (e02)" + terminalID);

                    InstantPaymentConverter.InstantPaymentResponseLog(response);
                }
 

                string erroeMessageLocal = string.Empty;
                try
                {
                    // A null error message throws here and leaves the alert without a detail line.
                    erroeMessageLocal = Environment.NewLine + Environment.NewLine + response.ErrorMessage.ToLower();
                }
                catch { erroeMessageLocal = string.Empty; }


                MessageAlert.Show(this, "Transakcija nije izvršena".ToUpper() + erroeMessageLocal);

                this.DialogResult = DialogResult.Abort;
                return;
            }
            else //prepare payment
            {
                string RPTag_read = string.Empty;
                try
                {
                    // A failure reading the RP tag leaves it empty, and the payment is still
                    // built.
                    RPTag_read = response.RP_Tag;
                }
                catch
                {
                    RPTag_read = string.Empty;

                    Albeno.Pos.Logger.Log.Info("#IPS_WARN# " + "RPtag EXCEPTION" + terminalID);
                }

                // The transaction record carries the amount, the sector's fiscal flag, the TID,
                // the transaction and merchant ids and the RP tag into the Payment built below.
                EftTransactionDataReceived modelData =
                                new EftTransactionDataReceived(EftTransactionType.InstantPayment,
                                                               amount,
                                    this.host.User.Point.Sector.InstantPayment.Fiscal,
                                    string.Empty,//TB service returns field in authkoreq AID not needed
                                    terminalID,
                                    true,
                                    transactionID,
                                    merchantID,
                                    0,
                                    "Instant payment",
                                    RPTag_read,
                                    null
                                    );


                //Model Log InstantPaymentOnEftTransactionDataReceived
                InstantPaymentConverter.InstantPaymentOnEftTransactionDataReceivedLog(modelData, true);

                if (Logger.Log.IsInfoEnabled == true)
                {
                    Logger.Log.InfoFormat("Instant payment response (OK).");
                }

                // A fresh collection built from the sector's configured tags, filled below and
                // attached to the payment.
                Payment.TagCollection tagCollection = new Payment.TagCollection(
                    this.host.User.Point.Sector.InstantPayment.Tags);
                foreach (Payment.Tag item in tagCollection)
                {
                    // Only two tag pointers are filled: 827 receives the RP tag and 3486 the
                    // terminal id; every other tag keeps its configured buffer.
                    switch (item.Ptr.Ptr)
                    {
                        case 827:
                            item.Buffer = RPTag_read;
                            break;
                        case 3486://INSTANT PLAĆANJE = TEID to T3486 TAB
                            item.Buffer = terminalID;
                            break;
                    }
                }

                try
                {
                    // Called without a printer, so PrintSlipInstantPayment only builds the
                    // document and reports no error; the loop in Print ends after one pass and the
                    // document returns in error.Document.
                    error =
                        this.Print(response, amount, dateTimeActual, 2,
                    terminalID);
                }
                catch (Exception excPrint)
                {
                    Albeno.Pos.Logger.Log.Info(
                        "#IPS_ERROR# " +
                        "Print Slip times 1 (e03)" + excPrint.Message);

                    Albeno.Pos.Logger.Log.Info("amount (e03)" + amount.ToString());
                    Albeno.Pos.Logger.Log.Info("TBDatumVreme (e03)" + dateTimeActual);
                    Albeno.Pos.Logger.Log.Info("TBTID (e03)" + terminalID);

                    InstantPaymentConverter.InstantPaymentResponseLog(response);
                }

                try
                {
                    // The payment takes the instant payment id and fiscal flag of the sector, plus
                    // the transaction record.
                    this.instantPayment =
                        new Payment(
                            this.host.User.Point.Sector.InstantPayment.Id,
                            amount,
                            this.host.User.Point.Sector.InstantPayment.Fiscal,
                            modelData);
                    
                    try
                    {
                        // A failure to attach tags is only logged, so the payment continues
                        // without them.
                        this.instantPayment.Tags = tagCollection;
                        InstantPaymentConverter.InstantPaymentOnTagCollectionLog(tagCollection);
                    }
                    catch (Exception exTag)
                    {
                        Albeno.Pos.Logger.Log.Info(
                            "#IPS_ERROR# " +
                            "instantPayment.Tags" + exTag.Message);
                    }


                    this.instantPayment.Name = "=== [ INSTANT PLAĆANJE ] ===";
                    /*
                     * INSTANT PLAĆANJE
                     * 
                     * NonFiscalPrintInstant
                     * set slip receipt to payment
                     */
                    NonFiscalPrintInstant nonFiscalPrintInstant = new NonFiscalPrintInstant(error.Document);
                    // The slip document built above is handed to the payment, which prints it
                    // later through this manager.
                    this.instantPayment.SlipReceiptPrintManager =
                        nonFiscalPrintInstant;
                    /*
                     * INSTANT PLAĆANJE
                     * Debug
                     * 
                     * info o novoj vrsti placanja
                     */
                    InstantPaymentConverter.InstantPaymentOnPaymentLog(
                        instantPayment);


                }
                catch (Exception exInstantPayment)
                {
                    MessageAlert.Show(this, "GREšKA PRILIKOM PRIPREME VRSTE PLAćANJA - INSTANT PLAćANJE" + exInstantPayment.Message);

                    Albeno.Pos.Logger.Log.Info(
                        "#IPS_ERROR# " + 
                        "instantPayment on instance new Payment (e04)" + exInstantPayment.Message);
                }

                // OK is set even when the catch above ran, so callers reading GetInstantPayment
                // after OK must allow for a null or partly built payment.
                this.DialogResult = DialogResult.OK;
            }

            // Cleared only on the success path; the refusal path has already cleared it.
            this.QRCode = string.Empty;
        }

        /// <summary>
        /// Without a printer the slip is only built into a document, never sent to a device.
        /// </summary>
        private ErrorStringCollection Print(InstantPaymentResponse response, decimal amount, string TBDatumVreme, int brojSlipova,
            string sentTID)
        {
            return this.Print(response, amount, TBDatumVreme, brojSlipova,
                sentTID, null);
        }

        private ErrorStringCollection Print(InstantPaymentResponse response, decimal amount, string TBDatumVreme, int brojSlipova, 
            string sentTID, Albeno.Pos.Devices.IFiscal fiscal)
        {
            bool printedOk = false;
            ErrorStringCollection error = new ErrorStringCollection(null, null);

            // Repeats until the last copy prints without error or the operator cancels in the
            // printer dialog.
            while (printedOk == false)
            {
                // Each attempt prints every copy again, and only the result of the last copy is
                // checked; e.g. with 2 copies and a failure on the second, both are printed on the
                // retry.
                for (int i = 1; i <= brojSlipova; i++)
                {
                    error = this.PrintSlipInstantPayment(response, amount, TBDatumVreme,
                    sentTID, fiscal);
                }

                // With no printer, err is always null, so the loop ends after the first attempt.
                if (error.Error == null)
                    printedOk = true;
                else
                {
                    Logger.Log.Info(
                       "#IPS_WARN# " +
                       "Print error on command " + error.Error.Message);

                    ThreeStateResultType result;
                    Permit permitL = new Permit("Štampa isečka - instant plaćanje",
            "Proverite status štampača", true);
                    permitL.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    // The dialog is modal, so printing waits until the operator checks the printer
                    // and chooses.
                    permitL.ShowDialog(this);
                    permitL.BringToFront();
                    result = permitL.Result;

                    // Cancel stops retrying and closes any open document; any other choice prints
                    // all copies again.
                    if (result == ThreeStateResultType.Cancel)
                    {
                        Logger.Log.Warn(
                            "/Štampa isečka - instant plaćanje" + @" * " + 
                            "Proverite status štampača */ " + "Error has been detected while creating " + "non-fiscal document.");
                        
                        this.SkipDocument();

                        // The failing result is returned so that the caller still gets the built
                        // document.
                        return error;
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Closes a non-fiscal receipt left open on the device by a failed print, so that later
        /// documents can start.
        /// </summary>
        private void SkipDocument()
        {
            Logger.Log.Info(
                "Skipping document if necessary.");

            FiscalTransactionState state = new FiscalTransactionState();
            // The transaction state is read before HasDocument is checked.
            this.fiscal.GetFiscalTransactionState(state);

            if (this.fiscal.HasDocument)
            {
                Logger.Log.Debug(
                    "Opened document has been found. " +
                    "Skipping document.");

                this.fiscal.CloseNonFiscalReceipt();
            }
        }
        
        /// <summary>
        /// INSTANT PLAĆANJE
        /// </summary>        
        private ErrorStringCollection PrintSlipInstantPayment(
            InstantPaymentResponse response, decimal amount, string TBDatumVreme,
            string sentTID, Albeno.Pos.Devices.IFiscal fiscal)
        {
            Albeno.Pos.Logger.Log.Info(
                "#IPS# started PrintSlipInstantPayment");

            // Begins with the request timestamp, then prefers the server's transaction time when
            // it converts.
            DateTime dtTransakcije = Albeno.Pos.SCO.Converter.Convert2Datum(TBDatumVreme);
            try
            {
                dtTransakcije = Albeno.Pos.SCO.Converter.Convert2Datum(response.TransactionDateTime);
                
                // Dates before 2010 are treated as invalid, and the request time is used instead.
                if (dtTransakcije.Year < 2010)
                {
                    dtTransakcije = Albeno.Pos.SCO.Converter.Convert2Datum(TBDatumVreme);    //vraca stari datum ako novi nije validan
                }
            }
            catch (Exception exDate)
            {
                Albeno.Pos.Logger.Log.Info(
                    "#IPS_ERROR# " + 
                    "dtTransakcije" + exDate.Message);
            }

            string departmentOneLiner = string.Empty;
            Albeno.Pos.Hosts.CompanyData company;
            try
            {
                // When the company is not loaded, GetCompanyData is asked for it; any exception
                // falls back to blank department data in the catch.
                company = host.GetCompany;
                if (company == null)
                {
                    host.GetCompanyData(host.PosNumber, company);
                }

                departmentOneLiner =
                    company.DepartmentName + "," + company.DepartmentAddress;
            }
            catch (Exception exCompanyData)
            {
                // With blank data the department line and the company name line print empty, but
                // the slip is still produced.
                company = new CompanyData();
                company.DepartmentName = "";
                company.DepartmentAddress = "";
                company.DepartmentId = 0;

                Albeno.Pos.Logger.Log.Info(
                    "#IPS_ERROR# " + 
                    "departmentOneLiner/company" + exCompanyData.Message);
            }

            string SalesPointIDStub = sentTID;

            try
            {
                // The terminal id returned by the server wins; the sent TID is used when it is
                // missing or reading it fails.
                if (string.IsNullOrEmpty(response.TerminalID) == false)
                {
                    SalesPointIDStub = response.TerminalID;
                }
            }
            catch (Exception exSalesPointID)
            {
                SalesPointIDStub = sentTID;

                Albeno.Pos.Logger.Log.Info(
                    "#IPS_ERROR# " + 
                    "tid" + exSalesPointID.Message);
            }
                      
            //Declare the StringCollection
            System.Collections.Specialized.StringCollection document = new System.Collections.Specialized.StringCollection();
            // Centring uses the current paper width; with 30 columns, "INSTANT PLAĆANJE" (16
            // characters) gets 7 leading spaces.
            document.Add(this.Center("INSTANT PLAĆANJE"));
            document.Add(new string('=', this.paperWidth));

            if (Albeno.Pos.Logger.Log.IsInfoEnabled == true)
            {
                Albeno.Pos.Logger.Log.InfoFormat("Print Slip IP (response.IsOK = {0})", response.IsOK);
            }

            // Approved slips show the RP tag; refused ones show the response code, with "---" for
            // null in both cases.
            if (response.IsOK == true)
            {
                document.Add(this.FormatLine("Izvršeno", string.Empty));

                document.Add(this.FormatLine("RP:", response.RP_Tag == null ? "---" : response.RP_Tag));
            }
            else
            {
                document.Add(this.FormatLine("ODBIJENO", string.Empty));

                document.Add(this.FormatLine("RC:", response.ResponseCode == null ? "---" : response.ResponseCode));

                // A retry hint is added only for refusals the server marks as repeatable.
                if (SlipFlagTransacionCanRepeat(response))
                {
                    if (Albeno.Pos.Logger.Log.IsInfoEnabled == true)
                    {
                        Albeno.Pos.Logger.Log.InfoFormat("SlipFlagTransacionCanRepeat (MOzETE POKUsATI PONOVO)");
                    }

                    document.Add(string.Empty);
                    document.Add(this.FormatLine("MOŽETE POKUŠATI PONOVO",
                            string.Empty));
                    document.Add(string.Empty);
                }
            }

            // Amount is formatted with two decimals in the full local format, and the currency
            // comes from the sector unit.
            document.Add(this.FormatLine("Iznos:", 
                amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

            document.Add(this.FormatLine("Valuta:", 
                host.User.Point.Sector.Unit.CurrencyDisplayShortName));

            document.Add(new String(' ', this.paperWidth));

            document.Add(this.FormatLine(company.Name, string.Empty));

        // A department line over 30 characters is split into name and address lines, each cut to
        // 30; e.g. a 20-character name and a 15-character address make 36, so two lines are
        // printed.
        if (departmentOneLiner.Length > 30)
        {
            string departmentOneLinerL1 =
                company.DepartmentName.Length > 30 ?
                company.DepartmentName.Substring(0, 30) :
                   company.DepartmentName;

            string departmentOneLinerL2 =
                    company.DepartmentAddress.Length > 30 ?
                    company.DepartmentAddress.Substring(0, 30) :
                        company.DepartmentAddress;

            document.Add(this.FormatLine(
                departmentOneLinerL1, string.Empty));

            document.Add(this.FormatLine(
                departmentOneLinerL2, string.Empty));
        }
        else
        {
            string departmentOneLinerL3 = departmentOneLiner;

            document.Add(this.FormatLine(
            departmentOneLinerL3, string.Empty));
        }


        document.Add(this.FormatLine("ID prodajnog mesta: " + SalesPointIDStub, string.Empty));


            document.Add(this.FormatLine("Datum transakcije:", dtTransakcije.ToShortDateString()));

            document.Add(this.FormatLine("Vreme transakcije:",
                dtTransakcije.ToShortTimeString()));

            Albeno.Pos.Logger.Log.Info(
                "#IPS# finished PrintSlipInstantPayment");

            // With no printer, nothing is printed and err stays null, so the result carries only
            // the document.
            Errors err = fiscal == null ? null : fiscal.PrintNonFiscalReceipt(null, document);

            // The device errors and the built lines travel together, so Print can check Error and
            // the payment can reuse Document.
            ErrorStringCollection error = new ErrorStringCollection(err, document);

            return error;
        }

        /// <summary>
        /// Pads on the left by half the free width, e.g. 16 characters on 30 columns gives
        /// (30-16)/2+16=23. Input longer than the paper makes the padding negative, so PadLeft
        /// throws and the line becomes empty.
        /// </summary>
        private string Center(string input)
        {
            string ret = string.Empty;
            try
            {
                ret = input.PadLeft((this.paperWidth - input.Length) / 2 + input.Length);
            }
            catch { Albeno.Pos.Logger.Log.InfoFormat("Instant_payment_padError: {0}", input); ret = string.Empty; }

            return ret;
        }

        /// <summary>
        /// Right-aligns right so that the line fills the paper, e.g. "Iznos:" (6) leaves 24 columns
        /// for the value. If left is longer than the paper or right is null, the line is logged and
        /// returns empty.
        /// </summary>
        private string FormatLine(string left, string right)
        {
            string ret = string.Empty;
            try
            {
                ret = string.Format("{0}{1}", left, right.PadLeft(this.paperWidth - left.Length));
            }
            catch { Albeno.Pos.Logger.Log.InfoFormat("Instant_payment_padError: L={0},R={1}", left, right); ret = string.Empty; }

            return ret;
        }

        /// <summary>
        /// A refusal counts as repeatable when the error message is SERVER_TIMEOUT in any letter
        /// case, or when the response code is "01" or empty; a null code and any exception give
        /// false.
        /// </summary>
        private bool SlipFlagTransacionCanRepeat(InstantPaymentResponse response)
        {
            try
            {
                if (string.IsNullOrEmpty(response.ErrorMessage) == false)
                    if (response.ErrorMessage.ToUpper() == "SERVER_TIMEOUT")
                        return true;

                if (response.ResponseCode != null)
                    if (response.ResponseCode == "01" || response.ResponseCode == string.Empty)
                        return true;

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Validates whether amount is proper
        /// </summary>
        /// <returns>The success of validation</returns>
        private bool ValidatePayment()
        {
            // Checks run in a fixed order, and the first failure shows its message and returns
            // false: loyalty condition, non-zero amount, printable length, sector range, then
            // cashback.
            if (
                this.host.User.Point.Sector.InstantPayment.LoyaltyConditioned == true &&
                this.registeredLoyalty == false)
            {
                Message.Show(this, Strings.List[00],
                        Strings.List[518], Strings.List[517], this.textAmount.Location);
                    return false;
            }

            decimal amount = 0;
            try
            {
                amount = Convert.ToDecimal(this.textAmount.Buffer, Albeno.Pos.Formats.Digits.Local);
            }
            catch { amount = 0; }
            if (amount == 0)
            {
                Message.Show(this, Strings.List[00],
                    "Niste uneli iznos za instant plaćanje",
                     null, this.textAmount.Location);

                return false;
            }

            // Rejects amounts whose filtered text would not fit the printable length.
            if (this.PaidHeader(amount) == false)
            {
                Message.Show(this, Strings.List[0],
                    Strings.List[331], null, this.textAmount.Location);

                return false;
            }
            // Both limits are inclusive, so an amount exactly at the sector's Start or Stop
            // passes.
            if (amount < this.host.User.Point.Sector.InstantPayment.Start ||
                amount > this.host.User.Point.Sector.InstantPayment.Stop)
            {
                Message.Show(this, Strings.List[2],
                    Strings.List[72], Strings.List[94], this.textAmount.Location);

                return false;
            }
            // Amounts below the total skip the cashback check, e.g. 80 against a total of 100; 100
            // or 120 still go to the validator.
            if (amount - this.totalAmount < 0)
            {
                return true;
            }

            // Only amounts at or above the total reach the cashback validator, for the sector's
            // instant payment settings.
            if (!this.paymentValidator.ValidateCashback(this.host.User.Point.Sector.InstantPayment, amount))
            {
                Message.Show(this, Strings.List[2],
                    Strings.List[72], Strings.List[95], this.textAmount.Location);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Amounts whose filtered value in neutral format fits in 13 characters pass; an exception
        /// from the filter or the formatting counts as a failure.
        /// </summary>
        public bool PaidHeader(decimal amount)
        {
            try
            {
                string aaa = Albeno.Pos.Devices.Fiscals.PaidFilter(amount).ToString(Albeno.Pos.Formats.Digits.Neutral);

                if (aaa.Length <= (amountMaximalLength + 3))
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Holds a payment only after the success path has built one; it is null after a cancel, an
        /// abort, or a failed construction.
        /// </summary>
        public Payment GetInstantPayment
        {
            get
            {
                return instantPayment;
            }
        }
    }
}
