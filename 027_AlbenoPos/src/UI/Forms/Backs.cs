using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Edits;
using Deposit = Albeno.Pos.Devices.Deposit;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Refund by receipt. Ptr 0 takes the till and receipt number of the original receipt; Ptr 1
    /// shows its items in the Backs list, where the returned quantities are typed. Create saves the
    /// refund with the host and prints it on the fiscal printer. Model 3 (the split refund) refunds
    /// the whole receipt and issues a new receipt for the items that are kept.
    /// </summary>
    internal class Backs : Base
    {
        private int model;
        private Host host;
        private IFiscal fiscal;
        private string agentIp;
        private SetBacksReturnedGoods returnedGoods;
        // The refund receipt is printed with the printer steps of the bill refund (BacksDocumentBill).
        private BacksDocumentBill printing;

        private int point;
        private long receipt;

        #region Windows Form Designer generated code
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonBack;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Header headerBacks;
        private System.Windows.Forms.Label labelPoint;
        private System.Windows.Forms.Label labelReceipt;
        private Number numberPoint;
        private Number numberReceipt;
        private Panel pageStart;
        private Panel pageBacks;
        private Digits digitsStart;
        private Digits digitsBacks;
        private Albeno.Pos.UI.Controls.Backs backsBacks;

        /// <summary>Required designer variable</summary>
        private System.ComponentModel.Container components = null;
        #endregion

        /// <summary>
        /// header is the Strings index shown in the header; model is handed to the receipt lookup.
        /// The deposit in the printer caps the amount that can be refunded.
        /// </summary>
        public Backs(int model, int header, Host host, IFiscal fiscal, Deposit deposit, ILoyaltyCardValidator loyaltyCardValidator, string agentIp, SetBacksReturnedGoods returnedGoods)
        {
            InitializeComponent();
            this.model = model;
            this.host = host;
            this.fiscal = fiscal;
            this.agentIp = agentIp;
            this.returnedGoods = returnedGoods;
            this.printing = new BacksDocumentBill(host, fiscal, deposit);

            headerBacks.Ptr = header;
            labelPoint.Text = Strings.List[131];
            labelReceipt.Text = Strings.List[132];
            numberPoint.Buffer = host.PosNumber.ToString();

            backsBacks.Deposit = deposit.Status;
            backsBacks.View = true;
            backsBacks.RoundTotalOnPaymentDisplayed = fiscal.RoundTotalOnPayment;

            digitsStart.Owner = numberReceipt;
            digitsBacks.Owner = backsBacks;
            if (!Touch)
            {
                buttonEnd.Visible = digitsStart.Visible = digitsBacks.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor</summary>
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonBack = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.headerBacks = new Albeno.Pos.UI.Controls.Header();
            this.labelPoint = new System.Windows.Forms.Label();
            this.labelReceipt = new System.Windows.Forms.Label();
            this.numberPoint = new Albeno.Pos.UI.Controls.Number();
            this.numberReceipt = new Albeno.Pos.UI.Controls.Number();
            this.pageStart = new System.Windows.Forms.Panel();
            this.digitsStart = new Albeno.Pos.UI.Controls.Digits();
            this.pageBacks = new System.Windows.Forms.Panel();
            this.backsBacks = new Albeno.Pos.UI.Controls.Backs();
            this.digitsBacks = new Albeno.Pos.UI.Controls.Digits();
            this.pageStart.SuspendLayout();
            this.pageBacks.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Location = new System.Drawing.Point(0, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 17;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // buttonBack
            // 
            this.buttonBack.Location = new System.Drawing.Point(100, 0);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Ptr = 37;
            this.buttonBack.Size = new System.Drawing.Size(100, 40);
            this.buttonBack.TabIndex = 22;
            this.buttonBack.Visible = false;
            this.buttonBack.Clicked += new System.EventHandler(this.buttonBack_Clicked);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonOk.Location = new System.Drawing.Point(700, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 38;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 21;
            this.buttonOk.Visible = false;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // headerBacks
            // 
            this.headerBacks.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.headerBacks.Location = new System.Drawing.Point(0, 0);
            this.headerBacks.Name = "headerBacks";
            this.headerBacks.Ptr = 124;
            this.headerBacks.Size = new System.Drawing.Size(800, 40);
            this.headerBacks.TabIndex = 16;
            // 
            // labelPoint
            // 
            this.labelPoint.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
            this.labelPoint.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.labelPoint.ForeColor = System.Drawing.Color.Black;
            this.labelPoint.Location = new System.Drawing.Point(0, 40);
            this.labelPoint.Name = "labelPoint";
            this.labelPoint.Size = new System.Drawing.Size(200, 20);
            this.labelPoint.TabIndex = 23;
            this.labelPoint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelReceipt
            // 
            this.labelReceipt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelReceipt.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
            this.labelReceipt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.labelReceipt.ForeColor = System.Drawing.Color.Black;
            this.labelReceipt.Location = new System.Drawing.Point(200, 40);
            this.labelReceipt.Name = "labelReceipt";
            this.labelReceipt.Size = new System.Drawing.Size(600, 20);
            this.labelReceipt.TabIndex = 24;
            this.labelReceipt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // numberPoint
            // 
            this.numberPoint.Location = new System.Drawing.Point(0, 60);
            this.numberPoint.MaximalLength = 5;
            this.numberPoint.Name = "numberPoint";
            this.numberPoint.Size = new System.Drawing.Size(200, 40);
            this.numberPoint.TabIndex = 18;
            this.numberPoint.EditsEnter += new System.EventHandler(this.numberPoint_EditsEnter);
            this.numberPoint.Click += new System.EventHandler(this.numberPoint_Click);
            // 
            // numberReceipt
            // 
            this.numberReceipt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.numberReceipt.Location = new System.Drawing.Point(200, 60);
            this.numberReceipt.MaximalLength = 18;
            this.numberReceipt.Name = "numberReceipt";
            this.numberReceipt.Size = new System.Drawing.Size(600, 40);
            this.numberReceipt.TabIndex = 19;
            this.numberReceipt.EditsEnter += new System.EventHandler(this.numberReceipt_EditsEnter);
            this.numberReceipt.Click += new System.EventHandler(this.numberReceipt_Click);
            // 
            // pageStart
            // 
            this.pageStart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pageStart.Controls.Add(this.digitsStart);
            this.pageStart.Location = new System.Drawing.Point(0, 100);
            this.pageStart.Name = "pageStart";
            this.pageStart.Size = new System.Drawing.Size(800, 500);
            this.pageStart.TabIndex = 20;
            // 
            // digitsStart
            // 
            this.digitsStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsStart.Location = new System.Drawing.Point(280, 260);
            this.digitsStart.Name = "digitsStart";
            this.digitsStart.Size = new System.Drawing.Size(240, 240);
            this.digitsStart.TabIndex = 12;
            // 
            // pageBacks
            // 
            this.pageBacks.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pageBacks.Controls.Add(this.backsBacks);
            this.pageBacks.Controls.Add(this.digitsBacks);
            this.pageBacks.Location = new System.Drawing.Point(0, 40);
            this.pageBacks.Name = "pageBacks";
            this.pageBacks.Size = new System.Drawing.Size(800, 560);
            this.pageBacks.TabIndex = 25;
            // 
            // backsBacks
            // 
            this.backsBacks.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.backsBacks.Location = new System.Drawing.Point(0, 0);
            this.backsBacks.Name = "backsBacks";
            this.backsBacks.Size = new System.Drawing.Size(555, 560);
            this.backsBacks.TabIndex = 26;
            this.backsBacks.CurrentChanged += new System.EventHandler(this.backsBacks_CurrentChanged);
            this.backsBacks.LimitCount += new System.EventHandler(this.backsBacks_LimitCount);
            this.backsBacks.LimitDeposit += new Albeno.Pos.UI.Controls.Backs.EventHandlerValue(this.backsBacks_LimitDeposit);
            this.backsBacks.CurrentDeactivated += new Albeno.Pos.UI.Controls.Backs.EventHandlerValue(this.backsBacks_CurrentDeactivated);
            // 
            // digitsBacks
            // 
            this.digitsBacks.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.digitsBacks.Location = new System.Drawing.Point(558, 320);
            this.digitsBacks.Name = "digitsBacks";
            this.digitsBacks.Size = new System.Drawing.Size(240, 240);
            this.digitsBacks.TabIndex = 27;
            // 
            // Backs
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.pageStart);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.headerBacks);
            this.Controls.Add(this.labelPoint);
            this.Controls.Add(this.labelReceipt);
            this.Controls.Add(this.numberPoint);
            this.Controls.Add(this.numberReceipt);
            this.Controls.Add(this.pageBacks);
            this.Name = "Backs";
            this.pageStart.ResumeLayout(false);
            this.pageBacks.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Leaves the loaded receipt, after confirmation, and goes back to number entry.
        /// </summary>
        private void buttonBack_Clicked(object sender, EventArgs e)
        {
            if (Permit.Show(this, Strings.List[225], "[" + point + "-" + receipt + "]"))
            {
                ShowStart();
            }
        }

        private void ShowStart()
        {
            backsBacks.List = null;
            Ptr = 0;
            // The list page also covers the number entries, so it goes behind them.
            pageBacks.SendToBack();
            pageStart.BringToFront();
            buttonBack.Visible = buttonOk.Visible = false;
        }

        private void numberPoint_Click(object sender, EventArgs e)
        {
            digitsStart.Owner = numberPoint;
        }

        private void numberReceipt_Click(object sender, EventArgs e)
        {
            digitsStart.Owner = numberReceipt;
        }

        private void numberPoint_EditsEnter(object sender, EventArgs e)
        {
            digitsStart.Owner = numberReceipt;
        }

        /// <summary>
        /// Loads the original receipt's returnable items from the host; the list shows them with
        /// no quantity returned yet.
        /// </summary>
        private void numberReceipt_EditsEnter(object sender, EventArgs e)
        {
            int point = (int)numberPoint.Current;
            long receipt = numberReceipt.Current;
            // Zero numbers are ignored silently, with no request.
            if (point <= 0 || receipt <= 0)
            {
                return;
            }

            BackCollection backs = new BackCollection();
            Wait wait = Wait.Show(Strings.List[8]);
            Errors errors = host.Back(backs, point, receipt, model);
            wait.Close();

            if (errors != null)
            {
                Message.Show(this, Strings.List[2], Strings.List[125], errors.Message);
                return;
            }

            // The receipt is marked as one that cannot be refunded at the till.
            if (backs.BacksNotAllowedOnReceipt != 0)
            {
                Message.Show(this, Strings.List[2], Strings.List[127], "[" + point + "-" + receipt + "]");
                return;
            }

            this.point = point;
            this.receipt = receipt;

            backsBacks.List = backs;
            backsBacks.GuidReceiptHeader = backs.GuidReceiptHeader;
            backsBacks.AgentForced = backs.AgentForced;
            backsBacks.IKOF = backs.IKOF;
            backsBacks.Datum_ZatvaranjaRacuna = backs.Datum_ZatvaranjaRacuna;
            backsBacks.JIKR = backs.JIKR;
            backsBacks.PIB = backs.PIB;
            backsBacks.BufferCodeStartLife = backs.BufferCodeStartLife;
            backsBacks.DatumVremeRef = backs.DatumVremeRef;
            backsBacks.BacksNotAllowedOnReceipt = backs.BacksNotAllowedOnReceipt;
            backsBacks.ProfitAppOnBacks = backs.ProfitAppOnBacks;
            backsBacks.PaymentBacksSpecial = backs.PaymentBacksSpecial;

            Ptr = 1;
            pageBacks.BringToFront();
            digitsBacks.Owner = backsBacks;
            if (Touch)
            {
                buttonBack.Visible = buttonOk.Visible = true;
            }
        }

        private void backsBacks_CurrentChanged(object sender, EventArgs e)
        {
            // The row's buffer changed, so the keypad takes the list's mask again.
            digitsBacks.Owner = backsBacks;
        }

        private void backsBacks_LimitCount(object sender, EventArgs e)
        {
            MessageAlert.Show(this, Strings.List[121]);
        }

        private void backsBacks_LimitDeposit(object sender, EventArgsValue e)
        {
            Message.Show(this, Strings.List[2], Strings.List[128], e.Parameter);
        }

        private void backsBacks_CurrentDeactivated(object sender, EventArgsValue e)
        {
            MessageAlert.Show(this, "ARTIKAL JE NEAKTIVAN, POVRAT NIJE MOGUĆ:" + Environment.NewLine + e.Parameter);
        }

        /// <summary>
        /// Saves the refund and prints it. With goods exchange the refund is handed back to the
        /// caller through returnedGoods, so the replacement goods are paid with it.
        /// </summary>
        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            if (backsBacks.Total <= 0)
            {
                return;
            }

            if (!Permit.Show(this, Strings.List[124], backsBacks.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)))
            {
                return;
            }

            IFiscalizationBuyerIdHelper fiscalizationBuyerIdHelper = FiscalizationBuyerIdFactory.Create(
                host,
                new FiscalizationBuyerIdParameters(backsBacks.JIKR, backsBacks.DatumVremeRef, backsBacks.PIB, ESIR_API.Fiscals.InvoiceRequestValidatorType.RegularInvoice),
                fiscal);

            if (!fiscalizationBuyerIdHelper.Validate(this))
            {
                return;
            }

            bool roundInt = fiscal.RoundTotalOnPayment;
            // The amount being returned, before a split refund sets every item to its full
            // quantity.
            decimal totalReturned = backsBacks.Total;
            BackCollection backsNew = null;

            if (model == 3)
            {
                // Split refund: the items that are kept go on a new receipt and the whole
                // original receipt is refunded.
                backsNew = backsBacks.BackCollectionNewReceipt(roundInt);
                backsBacks.OnEnterVoidAll();
            }

            BackCollection backs = backsBacks.Back();
            if (backs.Count == 0)
            {
                if (backsNew != null)
                {
                    ShowStart();
                }
                return;
            }

            backs.GuidReceiptHeader = backsBacks.GuidReceiptHeader;
            backs.AgentForced = backsBacks.AgentForced;
            backs.IKOF = backsBacks.IKOF;
            backs.Datum_ZatvaranjaRacuna = backsBacks.Datum_ZatvaranjaRacuna;
            backs.JIKR = backsBacks.JIKR;
            backs.PIB = backsBacks.PIB;
            backs.BufferCodeStartLife = backsBacks.BufferCodeStartLife;
            backs.DatumVremeRef = backsBacks.DatumVremeRef;
            backs.BacksNotAllowedOnReceipt = backsBacks.BacksNotAllowedOnReceipt;
            backs.ProfitAppOnBacks = backsBacks.ProfitAppOnBacks;
            backs.PaymentBacksSpecial = backsBacks.PaymentBacksSpecial;
            backs.IdPaymentBacks = returnedGoods.BacksPaymentId;

            DateTime backsOn = DateTime.Now;
            BacksOnInsertApiItemCollection backsOnInsertApi = new BacksOnInsertApiItemCollectionGenerator().OnBacksRegular(true, backs.BufferCodeStartLife, string.Format("{0}-{1}", point, receipt));

            Wait wait = Wait.Show(Strings.List[178]);
            Errors errors = host.Back(backs, backsOn, backsOnInsertApi);
            wait.Close();

            if (errors != null)
            {
                Logger.Log.Debug("Backs.buttonOk_Clicked() host.Back [Error] ==> " + errors.Message);
                Message.Show(this, Strings.List[2], Strings.List[127], errors.Message);
                // The split refund has set every item to its full quantity, so the receipt is
                // looked up again.
                if (backsNew != null)
                {
                    ShowStart();
                }
                return;
            }

            BacksOnInsertApiPrints.SlipPrints(backsOnInsertApi.GetStringCollection(BacksOnInsertApiType.StartLifeSlip), fiscal);

            ReceiptsStatistics statistics = new ReceiptsStatistics();
            statistics.PK_GUID_RECEIPT = backs.GuidReceiptBacksNew;
            statistics.LoyaltyCard = backs[0].LoyaltyCard;
            statistics.ReceiptCreated = backsOn;
            statistics.CorrectiveReceipt = CorrectiveReceipt.GetCorrectiveReceipt(backs.IKOF, backs.Datum_ZatvaranjaRacuna);

            PaymentCollection payments = new PaymentCollection();
            payments.Add(new Payment(host.User.Point.Sector.Cashs.Id, backs.Total, PaymentType.Cash));

            errors = ReceiptOnBacks(statistics, backs, payments, new ReceiptOnBacksVoided(), null);
            if (errors != null)
            {
                Message.Show(this, Strings.List[2], Strings.List[127], errors.Message);
            }

            OnLineFiscalsErrorCheck fiscalsErrorCheck = new OnLineFiscalsErrorCheck(statistics);
            if (fiscalsErrorCheck.HasError)
            {
                Message.Show(this, Strings.List[2], Strings.List[127], fiscalsErrorCheck.GetError.Message);
            }

            errors = fiscalizationBuyerIdHelper.Execute(fiscal, backs);
            if (errors != null)
            {
                MessageAlert.Show(this, errors.Message);
            }

            Draft draft = null;
            if (backsNew != null && backsNew.Count > 0)
            {
                // The new receipt is paid as the refund was, the loyalty-app share first.
                draft = backsBacks.BackCollectionNewReceiptDraft(host, backsNew, roundInt, new OnBacksProfitAppFactory().Creator(backs.ProfitAppOnBacks, totalReturned, host));
                // An empty draft means an item could not be recorded; the draft has shown why.
                if (draft.Items.Count > 0)
                {
                    draft.BacksReturnedGoods = new SetBacksReturnedGoods(BacksReturnedGoodsFlag.EFiscalOnBacksNewBill);
                    draft.BacksReturnedGoods.AddBacksItem(backs);

                    ReceiptsStatistics statisticsNew = new ReceiptsStatistics();
                    statisticsNew.ReceiptCreated = DateTime.Now;

                    errors = fiscal.NoVoidItemOnFiscal
                        ? ReceiptOnBacks(statisticsNew, backsNew, draft.Payments, new ReceiptOnBacksNew(), draft)
                        : NewReceiptOnLine(statisticsNew, draft);
                    if (errors != null)
                    {
                        Message.Show(this, Strings.List[2], Strings.List[227], errors.Message);
                    }
                }
            }

            IProfitAppSlipManager slipManager = new ProfitAppOnBacksSlipManager().Create(draft, backs, backs.Total, host, agentIp);
            StringCollection slip = slipManager.Slip();
            if (slip != null)
            {
                printing.Print(slip, this);
            }

            if (backs.ProfitAppOnBacks != null && backs.ProfitAppOnBacks.AppRequestType == ProfitAppRequestType.Payment && backs.ProfitAppOnBacks.ProfitAppAmount > 0)
            {
                using (BacksRefundInfo refundInfo = new BacksRefundInfo(backs.ProfitAppOnBacks.ProfitAppAmount, backs.Total))
                {
                    refundInfo.ShowDialog(this);
                }
            }

            // Payment id 6 is the plain refund; any other id is the goods exchange.
            if (returnedGoods.BacksPaymentId != 6)
            {
                returnedGoods.AddBacksItem(backs);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #region Fiscal printer

        /// <summary>
        /// Prints backs as one fiscal receipt through receiptOnBacks, only when NoVoidItemOnFiscal
        /// is set and there are records. A draft is stored once its items are on the printer,
        /// before the payments.
        /// </summary>
        private Errors ReceiptOnBacks(ReceiptsStatistics statistics, BackCollection backs, PaymentCollection payments, IReceiptOnBacks receiptOnBacks, Draft draft)
        {
            if (!fiscal.NoVoidItemOnFiscal)
                return null;

            if (backs == null)
                return null;

            if (backs.Count == 0)
                return null;

            Errors errors = receiptOnBacks.OpenReceiptOnFiscal(statistics, fiscal, host);

            if (errors == null)
            {
                foreach (Back record in backs)
                {
                    if (!printing.AddReceiptItem(record, receiptOnBacks, this))
                    {
                        Logger.Log.Error("Adding receipt item failure has been detected. Trying to skip fiscal receipt and returning corresponding error.");

                        // 31 means the open receipt was cleared, 32 that it could not be.
                        return printing.OnSkip() ? new Errors(31) : new Errors(32);
                    }
                }
            }

            if (draft != null)
            {
                errors = receiptOnBacks.InsertReceipt(draft, fiscal, host);

                if (errors != null)
                {
                    Logger.Log.Error("Error has been detected while creating bill in a database. Trying to skip fiscal receipt. " + errors.Message);

                    return printing.OnSkip() ? new Errors(31) : new Errors(32);
                }
            }

            if (fiscal.FlagPaidFault)
            {
                foreach (Payment payment in payments)
                {
                    printing.ReceiptFault(payment.Total, receiptOnBacks.ReceiptEnumeratorIndex, payment, this);
                }
            }

            if (!printing.ReceiptClose(statistics, this))
            {
                Logger.Log.Error("Closing fiscal receipt error has been detected on fiscal printer. Handling error.");

                return printing.OnSkip() ? new Errors(31) : new Errors(32);
            }

            return null;
        }

        /// <summary>
        /// The split refund's new receipt on an e-fiscal device, where ReceiptOnBacksNew leaves the
        /// printer alone (NoVoidItemOnFiscal is false): the kept items signed as a sale, as the
        /// main window signs one, the draft saved before its payments and the signature kept under
        /// its GUID.
        /// </summary>
        private Errors NewReceiptOnLine(ReceiptsStatistics statistics, Draft draft)
        {
            Errors errors = fiscal.OpenFiscalReceipt(statistics, fiscal.User, host.PosNumber);
            for (int i = 0; errors == null && i < draft.Items.Count; i++)
            {
                errors = fiscal.RegisterReceiptItem(draft.Records[i], draft.Items[i].Count, draft.Records[i].Price, 0);
            }
            errors = errors ?? host.Draft(draft, false, false, null);
            foreach (Payment payment in draft.Payments)
            {
                errors = errors ?? fiscal.RegisterPayment(payment, payment.Total);
            }
            if (errors != null)
            {
                return errors;
            }
            statistics.PK_GUID_RECEIPT = draft.GuidHeaderReceipt;
            return fiscal.CloseFiscalReceipt(statistics);
        }

        #endregion

        protected override bool OnArrow(Keys keys)
        {
            if (Ptr == 1)
            {
                backsBacks.OnArrow(keys);
            }
            return true;
        }

        protected override bool OnDecimal()
        {
            if (Ptr == 1)
            {
                digitsBacks.OnDecimal();
            }
            return true;
        }

        protected override bool OnDelete()
        {
            if (Ptr == 0)
            {
                digitsStart.OnDelete();
            }
            else if (Ptr == 1)
            {
                digitsBacks.OnDelete();
            }
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if (Ptr == 0)
            {
                digitsStart.OnDigit(digit);
            }
            else if (Ptr == 1)
            {
                digitsBacks.OnDigit(digit);
            }
            return true;
        }

        protected override bool OnEnd()
        {
            if (Ptr == 0)
            {
                buttonEnd_Clicked(null, null);
            }
            return true;
        }

        protected override bool OnEnter()
        {
            if (Ptr == 0)
            {
                digitsStart.OnEnter();
            }
            else if (Ptr == 1)
            {
                digitsBacks.OnEnter();
            }
            return true;
        }

        protected override bool OnEscape()
        {
            if (Ptr == 0)
            {
                buttonEnd_Clicked(null, null);
            }
            else if (Ptr == 1)
            {
                buttonBack_Clicked(null, null);
            }
            return true;
        }

        /// <summary>
        /// Tab moves the keypad between the till and the receipt number.
        /// </summary>
        protected override bool OnTab()
        {
            if (Ptr == 0)
            {
                digitsStart.Owner = digitsStart.Owner == numberPoint ? (IEdit)numberReceipt : numberPoint;
            }
            return true;
        }

        /// <summary>
        /// F11 creates the refund from the list.
        /// </summary>
        protected override bool OnYes()
        {
            if (Ptr == 1)
            {
                buttonOk_Clicked(null, null);
            }
            return true;
        }
    }
}
