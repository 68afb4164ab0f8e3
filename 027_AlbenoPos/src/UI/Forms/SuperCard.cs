/*
 * Shows a borderless loyalty-card summary dialog and prints the card's non-fiscal slips on the
 * fiscal printer. In interactive use the form is shown modally: the painter draws the card
 * details, and buttons or function keys close it with OK, Cancel, or Yes after printing. When a
 * sale closes, a form is built but never shown, and its printing methods run directly. First the
 * redemption is recorded with the host, then customer and seller payment slips are printed, then
 * an optional set-transaction report. All text layout shares the static paper width, and every
 * slip goes through Print, which retries on printer errors until the user cancels.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Point = System.Drawing.Point;
using Digits = Albeno.Pos.Formats.Digits;




namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Serves both ICardForm entry points: ShowCardForm displays it, while OnCloseCardForm only
    /// uses it to print.
    /// </summary>
    internal class SuperCard : Form, ICardForm
    {
        private const int border = 0x4;
        private const int padding = 0x2;
        /// <summary>
        /// Static, so all instances share it; it starts as OK and holds whatever the last button
        /// handler to run set.
        /// </summary>
        private static DialogResult drResult = DialogResult.OK;
        private static IQrCodeSizeByte qrCodeSize = new QrCodeSizeModelLen();
        /// <summary>
        /// Static line width in characters used by every layout helper. It starts at 30 and is
        /// replaced by PaperWidth whenever the fiscal device is a FiscalBase, so a later instance
        /// whose device lacks that width keeps the earlier value.
        /// </summary>
        private static int papertWidth = 30;
        string cardNumber = string.Empty;
        private readonly ILoyaltyCardInfoResponse cardResponce;
        private readonly LoyaltyCardSetTransactionResponse cardSetTransactionResponce;

        private LoyaltySuperCardPayment loyaltySuperCardPayment;
        private IFiscal fiscal;
        private Host host;
        private ILogOnPos logOnPos = new LogOnPosNone();
        private ILoyaltyCardConfiguration config;
        /// <summary>
        /// True when the validator carried a non-empty MessageGUI; it is only passed on to the
        /// set-transaction formatter.
        /// </summary>
        private bool offLineResponse;
        private readonly IFormatLiner formatLiner;
        private readonly IFormInfoPainter painter;
        /// <summary>
        /// Used for the card-info print and the set-transaction report; payment slips go through a
        /// new PrintNonFiscal instead.
        /// </summary>
        private IPrintNonFiscalFacade printNonFiscalLocal;
        private System.ComponentModel.Container components;
        private Albeno.Pos.UI.Controls.Button buttonCancel;
        private Albeno.Pos.UI.Controls.Button buttonPrint;
        private Albeno.Pos.UI.Controls.Button buttonOk;

        public SuperCard(ILoyaltyCardValidator card, IFiscal fiscal, Host host, IPrintNonFiscalFacade printNonFiscal)
        {
            // Double-buffered user painting, so the full clear-and-redraw in OnPaint does not
            // flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            InitializeComponent();
            this.host = host;
            this.fiscal = fiscal;
            // config stays null for other validator types, and the currency checks further down
            // then take the euro path.
            config = card is LoyaltySuperCardValidator ? ((LoyaltySuperCardValidator)card).Configuration : null;

            cardResponce = card.LoyaltyCardInfoResponse;
            cardSetTransactionResponce = card.LoyaltySetTransactionResponse;
            cardNumber = card.CardNumber;

            // Centres the print button: on the borderless 720-pixel form with a 100-pixel button,
            // x = 360 - 50 = 310.
            buttonPrint.Location = new Point(Width / 2 - buttonPrint.Width / 2, 394);
            buttonCancel.BackColor = Colors.Orange;

            logOnPos = new LogOnPosFactory().CreateMLP(host);

            try
            {
                // If the cast or the read fails, the exception is swallowed and the current static
                // width is kept.
                papertWidth = ((FiscalBase)fiscal).PaperWidth;
            }
            catch
            {

            }


            // Without touch input only the print button stays visible, and the keys handled in
            // ProcessCmdKey close the form.
            if (!Base.Touch)
            {
                buttonCancel.Visible = buttonOk.Visible = false;
            }

            try
            {
                offLineResponse = (!String.IsNullOrEmpty(card.MessageGUI));
            }
            catch
            {
                offLineResponse = false;
            }

            // Must come after the width lookup so the liner gets the device width.
            formatLiner = new FormatLiner(papertWidth);
            // Built once from the card response; OnPaint relies on it for all content below the
            // title strip.
            painter = new SuperCardInfoPainterFactory().Create(border, padding, cardResponce, host, config, cardNumber);
            printNonFiscalLocal = printNonFiscal;
        }

        public SuperCard()
        {
        }


        private void InitializeComponent()
        {
            this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonPrint = new Albeno.Pos.UI.Controls.Button();

            this.SuspendLayout();
            // buttonPrint
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Ptr = 274;
            this.buttonPrint.Size = new System.Drawing.Size(100, 40);
            this.buttonPrint.TabIndex = 2;
            this.buttonPrint.Clicked += new System.EventHandler(this.buttonPrint_Clicked);
            // buttonCancel
            this.buttonCancel.Location = new System.Drawing.Point(16, 394);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Ptr = 427;
            this.buttonCancel.Size = new System.Drawing.Size(100, 40);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);
            // buttonOk
            this.buttonOk.Location = new System.Drawing.Point(603, 394);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 631;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // Form
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(720, 444);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonPrint);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Card";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private void buttonCancel_Clicked(object sender, EventArgs e)
        {
            // Cancel needs confirmation; if the user declines, the form stays open and drResult is
            // unchanged.
            if (!Permit.Show(this, Strings.List[421], Strings.List[425])) return;

            drResult = DialogResult.Cancel;
            Close();
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            drResult = DialogResult.OK;
            Close();
        }

        private void buttonPrint_Clicked(object sender, EventArgs e)
        {
            // A null owner makes any printer-error dialog parent to this form. The result is Yes
            // even if Print returned false.
            Print(PreparePrintCardInfo(), null, printNonFiscalLocal);                        
            drResult = DialogResult.Yes;
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.GrayLight);
            // A 20-pixel red title strip with a centred caption; the painter then draws using the
            // full form size.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0, 0, Width, 20);
            e.Graphics.DrawString("VELSAREN - PREGLED", Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(2, 1, Width - 4, 20), Albeno.Pos.UI.Graphics.Formats.Center);

            painter.Paints(e.Graphics, Width, Height);
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
        {
            // For this message id the method returns true for every key, so unmapped keys are
            // consumed too; other messages go to the base handler.
            if (message.Msg == 0x0100)
            {
                switch (keys)
                {
                    case Keys.F12:
                    // Escape and F12 both go through the same confirmed cancel.
                    case Keys.Escape: buttonCancel_Clicked(null, null); break;
                    case Keys.F11: buttonOk_Clicked(null, null); break;
                    case Keys.F6: buttonPrint_Clicked(null, null); break;

                    default:
                        break;
                }

                return true;
            }

            return base.ProcessCmdKey(ref message, keys);
        }

        /// <summary>
        /// Centres the form on the primary screen, shows it modally and returns drResult as set by
        /// the handler that closed it.
        /// </summary>
        private static DialogResult Show(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host)
        {
            SuperCard f = new SuperCard(card, fiscal, host, new PrintNonFiscal(fiscal));

            f.Location = new Point((Screen.PrimaryScreen.Bounds.Width - f.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - f.Height) / 2);
            f.ShowDialog(owner);

            return SuperCard.drResult;
        }

        private static DialogResult OnClose(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host, Draft draft)
        {
            try
            {
                // Refreshed before the facade is created so that it receives the device width.
                papertWidth = ((FiscalBase)fiscal).PaperWidth;
            }
            catch
            {

            }
            SuperCard f = new SuperCard(card, fiscal, host, new PrintNonFiscalFacadeCreator().Create(fiscal, host.PrinterConfiguration, host.User.Point.PrinterCustomText,papertWidth,qrCodeSize,card));

            f.Location = new Point((Screen.PrimaryScreen.Bounds.Width - f.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - f.Height) / 2);

            var info = draft.DraftLoyaltyPayment;
            // The logging result is ignored, so slips print whether or not the redemption was
            // recorded.
            LogSuperCardRedeemedValue(owner, draft, host);
            // Payment slips print first; the set-transaction report follows only when the report
            // model is enabled for this host.
            f.PrintSlipPayment(info, owner);

            if (LoyaltySuperCardConfiguration.SuperCardReportModel(host))
            {
                f.PrintSetTransaction(owner, info);                
            }

            // Closes the never-shown form. The method returns OK whatever the printing outcome.
            f.Close();

            if (owner is Base)
            {
                ((Base)owner).Activate();
            }

            return DialogResult.OK;
        }

        public DialogResult ShowCardForm(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host)
        {
            return Show(owner, card, fiscal, host);
        }

        public DialogResult OnCloseCardForm(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host, Draft draft)
        {
            return OnClose(owner, card, fiscal, host, draft);
        }

        /// <summary>
        /// Factory-formatted card info, followed by the club and customer-message sections.
        /// </summary>
        private StringCollection PreparePrintCardInfo()
        {
            var stringCollectionFormatPrint = new PrepareSuperCardInfoFormatFactory().Create(papertWidth, cardResponce, host, cardNumber, config, formatLiner);
            var stringCollection = stringCollectionFormatPrint.Print();
            PrepareNonFiscalSlipTextForCustomer(ref stringCollection);

            return stringCollection;

        }

        /// <summary>
        /// Builds one signed payment slip; customer selects the footer label. When noviModel is
        /// true, the slip says CASHBACK and leaves out the balance and valid-to rows.
        /// </summary>
        private StringCollection PreparePrintSetTransaction(bool customer, decimal redemptionamount, decimal saldo, string validTo, bool noviModel)
        {
            StringCollection result = new StringCollection();
            result.Add(Center(String.Format("{0}", "VELSAREN")));
            result.Add(Center(String.Format("ISKORIŠĆENJE {0}-POPUST",(noviModel ? "CASHBACK" : "BODOVA"))));
            result.Add(Center(String.Format("[{0}]", SCO.StringExtension.GetMaskedNumber(cardNumber, 4, '*', SCO.Converter.GetMaskedNumerType.VisibeFromRight))));
            result.Add(new string('=', papertWidth));
            result.Add(FormatLine(string.Format("Iznos ({0}):", host.User.Point.Sector.Unit.CurrencyDisplayShortName), redemptionamount.ToString("N2", Digits.Local)));

            if (noviModel == false)
            {
                result.Add(FormatLine(string.Format("Preostali saldo ({0}):", host.User.Point.Sector.Unit.CurrencyDisplayShortName), saldo.ToString("N2", Digits.Local)));
                result.Add(FormatLine("Iskoristiti do:", validTo));
            }

            result.Add(new string('=', papertWidth));
            // The slip number is the point's Receipt minus one; for example, Receipt 120 prints
            // 119.
            result.Add(FormatLine("Slip broj:", (host.User.Point.Receipt - 1).ToString("N0", Digits.Local)));
            result.Add(FormatLine("Broj kase:", host.PosNumber.ToString("N0", Digits.Local)));

            string pj = FormatLine("PJ:", host.User.Point.Sector.Id.ToString("N0", Digits.Local) + " " + host.User.Point.Sector.Name);
            // Cut at a fixed 42 characters, not at papertWidth, so at width 30 this line can still
            // be longer than the paper.
            if (pj.Length > 42)
            {
                pj = pj.Substring(0, 42);
            }
            result.Add(pj);
            result.Add(new string(' ', papertWidth));
            result.Add(FormatLine("Potpis:", new string('_', 23)));
            result.Add(new string('=', papertWidth));
            result.Add(Center(String.Format("{0}", customer ? "Slip za kupca" : "Slip za prodavca")));
            result.Add(new string('=', papertWidth));

            return result;
        }

        /// <summary>
        /// Records nothing and returns false when there is no loyalty payment or the two redeemed
        /// amounts sum to zero. Otherwise it asks the host to record the redemption and shows the
        /// host's error message if that fails.
        /// </summary>
        private static bool LogSuperCardRedeemedValue(IWin32Window owner, Draft draft, Host host)
        {
            if (draft.DraftLoyaltyPayment == null)
            {
                return false;
            }

            if (draft.DraftLoyaltyPayment.AmountPaymentRedeemed + draft.DraftLoyaltyPayment.AmountBonusPaymentRedeemed == 0)
            {
                return false;
            }

            Errors err = host.DraftOnRedeemption(draft, true);
            if (err != null)
            {
                MessageAlert.Show(owner, err.Message);
                return false;
            }

            return true;
        }

        private bool PrintSetTransaction(IWin32Window owner, DraftLoyaltyPayment draftLoyaltyPayment)
        {               
            // A missing or failed card response skips the report and counts as success.
            if (cardResponce == null || (cardResponce != null && !cardResponce.IsOK))
            {
                return true;
            }

            // Lowercasing makes "EUR" count as euro too; a null config also gives false.
            bool isCurrencyExists = config != null && config.CurrencyCode.ToLower() != "eur";

            if (isCurrencyExists == false)
            {
                printNonFiscalLocal.PrintDateTimeFooter = false;
            }

            var result = Print(PreparePrintSetTransaction(draftLoyaltyPayment), owner, printNonFiscalLocal);
            // Reset to true after printing, whatever its value was before the call.
            printNonFiscalLocal.PrintDateTimeFooter = true;
            return result;
        }

        StringCollection PreparePrintSetTransaction(DraftLoyaltyPayment draftLoyaltyPayment)
        {
            bool isCurrencyExists = config != null && config.CurrencyCode.ToLower() != "eur";
            var stringCollectionFormatPrint = new SuperCardPrintSetTransactionFactory().Create(papertWidth, cardResponce, host, cardNumber, draftLoyaltyPayment, isCurrencyExists, cardSetTransactionResponce, offLineResponse, formatLiner);
            var result = stringCollectionFormatPrint.Print();

            // A null from the formatter becomes an empty collection, which skips the club, message
            // and annual sections.
            if (result == null)
            {
                result = new StringCollection();
            }
            else
            {
                try
                {
                    OnLogger.OnInfoLog("##final##PrepareNonFiscalSlipTextForCustomer");
                    PrepareNonFiscalSlipTextForCustomer(ref result);

                     ICustomNonFiscalSlipTextInsert iNonFiscal = new SuperCardSetTransactionAnnualText()
                                                                                                .Create(isCurrencyExists,
                                                                                                        formatLiner,
                                                                                                        papertWidth,
                                                                                                        LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host));
                     // Any exception in these appended sections is logged, and the lines added
                     // before it stay in the result.
                     iNonFiscal.PrepareNonFiscalReport(ref result);
            }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error: PrepareNonFiscalSlipTextForCustomer");
                }
            }

            return result;
        }

        private string Center(string input)
        {
            // Left-pads to centre the text, with no right padding. For example, at width 30,
            // "VELSAREN" (13) gets (30 - 13) / 2 = 8 spaces. Text longer than the width is
            // returned unchanged.
            return input.PadLeft((papertWidth - input.Length) / 2 + input.Length);
        }

        private string Truncate(string input, int length)
        {
            if (input.Length <= length) return input;

            return input.Substring(0, length);
        }

        /// <summary>
        /// Right-aligns the value at the paper width: at width 30, "Broj kase:" (10 chars) and "3"
        /// give the label, 19 spaces, then "3". A value longer than the remaining room is not cut.
        /// A label longer than the width makes PadLeft throw ArgumentOutOfRangeException.
        /// </summary>
        private string FormatLine(string left, string right)
        {
            return String.Format("{0}{1}", left, right.PadLeft(papertWidth - left.Length));
        }

        /// <summary>
        /// Splits the text into fixed-width chunks without regard to words: 65 characters at width
        /// 30 give chunks of 30, 30 and 5. Empty text gives an empty collection. A null message, or
        /// a zero width with non-empty text, throws inside the try, and the catch also returns an
        /// empty collection.
        /// </summary>
        private StringCollection PersonalizedMessage(string fullmessage, int paperwidth)
        {
            StringCollection returnresult = new StringCollection();
            StringBuilder parsedmsg = new StringBuilder();

            try
            {
                int index = 0;
                if (fullmessage.Length > 0)
                {
                    while (index < fullmessage.Length)
                    {
                        index++;
                        parsedmsg.Append(fullmessage.Substring(index - 1, 1));
                        if ((index > 0) && (index % paperwidth == 0))
                        {
                            returnresult.Add(parsedmsg.ToString());
                            parsedmsg = new StringBuilder();
                        }
                    }
                }
                if (parsedmsg.Length > 0)
                {
                    returnresult.Add(parsedmsg.ToString());
                }
            }
            catch
            {
                returnresult = new StringCollection();
            }

            return returnresult;
        }

        private bool PrintSlipPayment(DraftLoyaltyPayment cardPaymentResponce, IWin32Window owner)
        {
            // Prints nothing when there is no payment or a non-euro currency is configured; a null
            // config goes ahead.
            if (cardPaymentResponce == null || (config != null && config.CurrencyCode.ToLower() != "eur"))
            {
                return false;
            }

            var newModel = LoyaltySuperCardConfiguration.SuperCardReportModel(host);
            // Customer copy, then seller copy, each through its own new PrintNonFiscal. Print's
            // result is ignored, so the method returns true even if a copy was cancelled.
            Print(PreparePrintSetTransaction(true,
                cardPaymentResponce.Amount,
                cardPaymentResponce.Balance,
                cardPaymentResponce.ValidToDate, newModel), owner
            , new PrintNonFiscal(fiscal));

            Print(PreparePrintSetTransaction(false,
                cardPaymentResponce.Amount,
                cardPaymentResponce.Balance,
                cardPaymentResponce.ValidToDate, newModel), owner
                , new PrintNonFiscal(fiscal));

            return true;
        }

        /// <summary>
        /// The timestamp is added once, before the loop, to the caller's own collection, so retries
        /// resend the same lines. Each attempt prints and logs the document. On an error, a status
        /// dialog opens: Cancel closes any open document and returns false, and any other choice
        /// retries with no limit.
        /// </summary>
        private bool Print(StringCollection document, IWin32Window owner, IPrintNonFiscalFacade printNonFiscal)
        {
            bool result = false;
            if (document != null && printNonFiscal.PrintDateTimeFooter)
            {
                document.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            }

            while (!result)
            {
                Errors error = printNonFiscal.WrapPrintsSlip(document);
                logOnPos.ActionLogStringCollection(document, (short)50, ILogOnPosType.MLP_SUPERCARD_NONFISCAL_INFO);
                if (error == null)
                {
                    return true;
                }
                ThreeStateResultType buttonResult;
                Permit permit = new Permit("Štampa statusa - Velsaren", "Proverite status štampača", true);
                permit.StartPosition = FormStartPosition.CenterScreen;
                permit.ShowDialog(owner != null ? owner : this);
                permit.BringToFront();

                buttonResult = permit.Result;

                if (buttonResult == ThreeStateResultType.Cancel)
                {
                    Logger.Log.Warn("Error has been detected while creating non-fiscal document.");

                    SkipDocument();

                    return false;
                }
            }

            return true;
        }

        private void SkipDocument()
        {
            Logger.Log.Info("Skipping document if necessary.");

            // Queries the transaction state, then closes the non-fiscal receipt only if the device
            // reports an open document.
            FiscalTransactionState state = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(state);

            if (fiscal.HasDocument)
            {
                Logger.Log.Debug("Opened document has been found. Skipping document.");

                fiscal.CloseNonFiscalReceipt();
            }
        }

        /// <summary>
        /// Appends the club memberships and the customer message, each between '=' rules. A club
        /// whose code resolves to no name adds no lines, and the closing club rule appears only if
        /// at least one line was added. A null card response throws on the first check, which is
        /// caught and logged, leaving the report unchanged.
        /// </summary>
        private void PrepareNonFiscalSlipTextForCustomer(ref StringCollection report)
        {
            try
            {
                if (cardResponce.Clubs != null && cardResponce.Clubs.Length > 0)
                {
                    report.Add(Center("Kartica član kluba"));
                    report.Add(new string('=', papertWidth));
                    bool hasAM = false;

                    foreach (var clubNaziv in cardResponce.Clubs)
                    {
                        var clubString = GetCardClub(clubNaziv);
                        var lines = PersonalizedMessage(clubString, papertWidth);

                        foreach (var line in lines)
                        {
                            report.Add(Truncate(line, papertWidth));
                            hasAM = true;
                        }
                    }
                    if (hasAM) report.Add(new string('=', papertWidth));
                }

                if (!String.IsNullOrEmpty(cardResponce.Message))
                {
                    report.Add(Center(" Poruka  za  kupca "));
                    report.Add(new string('=', papertWidth));

                    StringCollection lines = PersonalizedMessage(cardResponce.Message, papertWidth);
                    foreach (var line in lines)
                    {
                        report.Add(Truncate(line, papertWidth));
                    }
                    report.Add(new string('=', papertWidth));
                }
            }
            catch
            {
                Logger.Log.Info("PrintSetTransactionSuperCard_error. PrepareNonFiscalSlipTextForCustomer");
            }
        }

        /// <summary>
        /// Looks up the club name by its code among the point's clubs. No match makes First throw,
        /// and the catch returns an empty string; a null collection or an Id of zero or less also
        /// gives an empty string.
        /// </summary>
        private String GetCardClub(string Sifra)
        {
            try
            {
                if (host.User.Point.CollectionCardClub != null)
                {
                    LoyaltyCardClub club = host.User.Point.CollectionCardClub.First(p => p.SifraBenefitPopust.Sifra == Sifra);
                    if ((club != null) && (club.Id > 0))
                    {
                        return club.Naziv;
                    }
                }
            }
            catch
            {
                return String.Empty;
            }
            return String.Empty;
        }
    }
}
