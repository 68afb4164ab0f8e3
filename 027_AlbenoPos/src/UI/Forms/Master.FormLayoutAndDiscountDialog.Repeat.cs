/*
 * Builds the main point-of-sale screen and a small modal dialog that reads a discount value.
 * Master's InitializeComponent creates panels, buttons and entry controls, nests them while layout
 * is suspended, and wires their events to Master's handlers. DiscountDialog pairs an entry control
 * with an on-screen keypad and routes keyboard overrides to that keypad. Confirming an entry
 * stores the rounded amount in Result and closes with OK; escape or the end button closes with
 * Cancel.
 */
#region using

using System;
using Albeno.Pos.Bizerba;
using Albeno.Pos.Camera;
using Albeno.Pos.Discounts;
using Albeno.Pos.Forms;
using Albeno.Pos.Hairdressing;
using Albeno.Pos.Drawer;
using Albeno.Pos.Faults;
using Albeno.Pos.Fiscal;
using Albeno.Pos.Fiscal.Hubie;
using Albeno.Pos.Issue;
using Albeno.Pos.Kiosk;
using Albeno.Pos.Lpfr;
using Albeno.Pos.Payment;
using Albeno.Pos.Period;
using Albeno.Pos.Period.Audit;
using Albeno.Pos.Period.End;
using Albeno.Printers;
using Albeno.Printers.Formatters.Exceptions;
using Albeno.Printers.Ofd;
using Albeno.Pos.Discounts.EGiftCard;
using Albeno.Pos.SCO;
using Albeno.Pos;
using Albeno.Pos.mPOSDE.Transitions.DTO.Login;
using Albeno.Pos.Discounts.Guest;
using Albeno.Pos.SCO.ZBirgilija;



using Albeno.ServiceComponents.Gkod.Transactions;
using System.Windows.Forms;
using log4net;
using Albeno;
using Albeno.Pos.Configuration;
using Albeno.Pos.Loyalty;
using Albeno.Pos.UI.Controls;
using Albeno.Ping;
using System.Drawing;
using Albeno.Devices.Printers;
using Albeno.Fiscal.ETaxCard;
using Albeno.Model.Integration.ESIR;
using Albeno.SC;
using Albeno.SK;
using Albeno.SK.Model.DTOs;
using Albeno.SK.Model.ViewModel;
using Albeno.SK.Model.Printing;


#endregion

namespace Albeno.Pos.UI.Forms {
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer {
        /// <summary>
        /// Delegate shapes whose out parameters hand back item lookup details alongside the string
        /// return value.
        /// </summary>
        public delegate string AsyncMethodCaller(string barkod, decimal count, out ItemDetails addItem, out getItemsDetailsResponceData getItemsDetailsResponceData, out ReceiptRecord record, out ReceiptItem receiptItem);
        public delegate string AsyncMethodCallerViseArtikala(decimal storno, string ean, out ItemEntry[] itementry, out decimal totalOriginal, out TextEntry[] textEntry);
        public delegate string AsyncMethodCallerQuantity(string barkod, decimal count, out getItemsDetailsResponceData getItemsDetailsResponceData);

        /// <summary>
        /// Layout is suspended on every container before docking and resumed at the end, so docking
        /// resolves once. In panelRight, holderMaster docks to the bottom at 240 high and
        /// receiptsMaster fills the remaining 360. pageStart is added to the form first, which puts
        /// it on top of the z-order, covering the whole 800x600 client area over both side panels.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Master));
            this.panelRight = new System.Windows.Forms.Panel();
            this.receiptsMaster = new Albeno.Pos.UI.Controls.Receipts();
            this.cashMaster = new Albeno.Pos.UI.Controls.Cash();
            this.promptMaster = new Albeno.Pos.UI.Controls.Prompt();
            this.holderMaster = new System.Windows.Forms.Panel();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.buttonDiscount = new Albeno.Pos.UI.Controls.Button();
            this.holderSecond = new System.Windows.Forms.Panel();
            this.pictureWait = new System.Windows.Forms.PictureBox();
            this.buttonSearchCovers = new Albeno.Pos.UI.Controls.Button();
            this.buttonSearchTradeItems = new Albeno.Pos.UI.Controls.Button();
            this.buttonCash = new Albeno.Pos.UI.Controls.Button();
            this.buttonLoyalty = new Albeno.Pos.UI.Controls.Button();
            this.buttonPayments = new Albeno.Pos.UI.Controls.Button();
            this.buttonDrawer = new Albeno.Pos.UI.Controls.Button();
            this.holderFirst = new System.Windows.Forms.Panel();
            this.buttonAdditional = new Albeno.Pos.UI.Controls.Button();
            this.pushReceiptList = new Albeno.Pos.UI.Controls.Push();
            this.buttonVoid = new Albeno.Pos.UI.Controls.Button();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.shortcutsMaster = new Albeno.Pos.UI.Controls.Shortcuts();
            this.groupsMaster = new Albeno.Pos.UI.Controls.Groups();
            this.pageStart = new System.Windows.Forms.Panel();
            this.digitsStart = new Albeno.Pos.UI.Controls.Digits();
            this.textInputStart = new Albeno.Pos.UI.Controls.TextInput();
            this.holderStart = new System.Windows.Forms.Panel();
            this.buttonPricesStart = new Albeno.Pos.UI.Controls.Button();
            this.buttonLpfrInfo = new Albeno.Pos.UI.Controls.Button();
            this.buttonReports = new Albeno.Pos.UI.Controls.Button();
            this.buttonLocal = new Albeno.Pos.UI.Controls.Button();
            this.buttonExit = new Albeno.Pos.UI.Controls.Button();
            this.panelRight.SuspendLayout();
            this.receiptsMaster.SuspendLayout();
            this.holderMaster.SuspendLayout();
            this.holderSecond.SuspendLayout();
            this.holderFirst.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.pageStart.SuspendLayout();
            this.holderStart.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.receiptsMaster);
            this.panelRight.Controls.Add(this.holderMaster);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Location = new System.Drawing.Point(320, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(480, 600);
            this.panelRight.TabIndex = 0;
            // 
            // receiptsMaster
            // 
            this.receiptsMaster.Controls.Add(this.cashMaster);
            this.receiptsMaster.Controls.Add(this.promptMaster);
            this.receiptsMaster.Dock = System.Windows.Forms.DockStyle.Fill;
            this.receiptsMaster.Enabled = false;
            this.receiptsMaster.Location = new System.Drawing.Point(0, 0);
            this.receiptsMaster.Name = "receiptsMaster";
            this.receiptsMaster.Size = new System.Drawing.Size(480, 360);
            this.receiptsMaster.TabIndex = 1;
            this.receiptsMaster.EnabledChanged += new System.EventHandler(this.receiptsMaster_EnabledChanged);
            this.receiptsMaster.CurrentChanged += new System.EventHandler(this.receiptsMaster_CurrentChanged);
            this.receiptsMaster.LimitTotal += new System.EventHandler(this.receiptsMaster_LimitTotal);
            this.receiptsMaster.DisplayEvent += new Albeno.Pos.UI.Controls.Receipts.DisplayEventHandler(this.receiptsMaster_DisplayEvent);
            this.receiptsMaster.LimitCount += new System.EventHandler(this.receiptsMaster_LimitCount);
            // 
            // cashMaster
            // 
            this.cashMaster.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.cashMaster.Location = new System.Drawing.Point(0, 234);
            this.cashMaster.Name = "cashMaster";
            this.cashMaster.Size = new System.Drawing.Size(480, 84);
            this.cashMaster.TabIndex = 2;
            this.cashMaster.Visible = false;
            this.cashMaster.EditsReset += new System.EventHandler(this.cashMaster_EditsReset);
            this.cashMaster.EditsEnter += new System.EventHandler(this.cashMaster_EditsEnter);
            // 
            // promptMaster
            // 
            this.promptMaster.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.promptMaster.Location = new System.Drawing.Point(0, 318);
            this.promptMaster.Name = "promptMaster";
            this.promptMaster.Size = new System.Drawing.Size(480, 42);
            this.promptMaster.TabIndex = 2;
            this.promptMaster.Visible = false;
            this.promptMaster.WeightMultiply = false;
            this.promptMaster.CountCancel += new Albeno.Pos.UI.Controls.Prompt.CountCancelHandler(this.promptMaster_CountCancel);
            this.promptMaster.EditsEnter += new System.EventHandler(this.promptMaster_EditsEnter);
            this.promptMaster.WeightRequest += new System.EventHandler(this.promptMaster_WeightRequest);
            // 
            // holderMaster
            // 
            this.holderMaster.Controls.Add(this.digitsMaster);
            this.holderMaster.Controls.Add(this.buttonDiscount);
            this.holderMaster.Controls.Add(this.holderSecond);
            this.holderMaster.Controls.Add(this.holderFirst);
            this.holderMaster.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderMaster.Location = new System.Drawing.Point(0, 360);
            this.holderMaster.Name = "holderMaster";
            this.holderMaster.Size = new System.Drawing.Size(480, 240);
            this.holderMaster.TabIndex = 0;
            // 
            // digitsMaster
            // 
            this.digitsMaster.Location = new System.Drawing.Point(240, 0);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 11;
            // 
            // buttonDiscount
            // 
            this.buttonDiscount.Enabled = false;
            this.buttonDiscount.Location = new System.Drawing.Point(160, 60);
            this.buttonDiscount.Name = "buttonDiscount";
            this.buttonDiscount.Ptr = 142;
            this.buttonDiscount.Size = new System.Drawing.Size(80, 60);
            this.buttonDiscount.TabIndex = 19;
            this.buttonDiscount.Clicked += new System.EventHandler(this.buttonDiscount_Clicked);
            // 
            // holderSecond
            // 
            this.holderSecond.Controls.Add(this.pictureWait);
            this.holderSecond.Controls.Add(this.buttonSearchCovers);
            this.holderSecond.Controls.Add(this.buttonSearchTradeItems);
            this.holderSecond.Controls.Add(this.buttonCash);
            this.holderSecond.Controls.Add(this.buttonLoyalty);
            this.holderSecond.Controls.Add(this.buttonPayments);
            this.holderSecond.Controls.Add(this.buttonDrawer);
            this.holderSecond.Location = new System.Drawing.Point(0, 60);
            this.holderSecond.Name = "holderSecond";
            this.holderSecond.Size = new System.Drawing.Size(240, 180);
            this.holderSecond.TabIndex = 22;
            // 
            // pictureWait
            // 
            this.pictureWait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureWait.BackColor = System.Drawing.Color.White;
            this.pictureWait.Image = ((System.Drawing.Image)(resources.GetObject("pictureWait.Image")));
            this.pictureWait.Location = new System.Drawing.Point(196, 74);
            this.pictureWait.Name = "pictureWait";
            this.pictureWait.Size = new System.Drawing.Size(32, 32);
            this.pictureWait.TabIndex = 2;
            this.pictureWait.TabStop = false;
            this.pictureWait.Visible = false;
            // 
            // buttonSearchCovers
            // 
            this.buttonSearchCovers.Location = new System.Drawing.Point(80, 0);
            this.buttonSearchCovers.Name = "buttonSearchCovers";
            this.buttonSearchCovers.Ptr = 44;
            this.buttonSearchCovers.Size = new System.Drawing.Size(80, 60);
            this.buttonSearchCovers.TabIndex = 16;
            this.buttonSearchCovers.Clicked += new System.EventHandler(this.buttonSearch2_Clicked);
            // 
            // buttonSearchTradeItems
            // 
            this.buttonSearchTradeItems.Location = new System.Drawing.Point(0, 0);
            this.buttonSearchTradeItems.Name = "buttonSearchTradeItems";
            this.buttonSearchTradeItems.Ptr = 43;
            this.buttonSearchTradeItems.Size = new System.Drawing.Size(80, 60);
            this.buttonSearchTradeItems.TabIndex = 15;
            this.buttonSearchTradeItems.Clicked += new System.EventHandler(this.buttonSearch1_Clicked);
            // 
            // buttonCash
            // 
            this.buttonCash.Enabled = false;
            this.buttonCash.Location = new System.Drawing.Point(80, 120);
            this.buttonCash.Name = "buttonCash";
            this.buttonCash.Ptr = 49;
            this.buttonCash.Size = new System.Drawing.Size(160, 60);
            this.buttonCash.TabIndex = 21;
            this.buttonCash.Clicked += new System.EventHandler(this.buttonCash_Clicked);
            // 
            // buttonLoyalty
            // 
            this.buttonLoyalty.Enabled = false;
            this.buttonLoyalty.Location = new System.Drawing.Point(0, 120);
            this.buttonLoyalty.Name = "buttonLoyalty";
            this.buttonLoyalty.Ptr = 421;
            this.buttonLoyalty.Size = new System.Drawing.Size(80, 60);
            this.buttonLoyalty.TabIndex = 20;
            this.buttonLoyalty.Clicked += new System.EventHandler(this.buttonLoyalty_Clicked);
            // 
            // buttonPayments
            // 
            this.buttonPayments.Enabled = false;
            this.buttonPayments.Location = new System.Drawing.Point(80, 60);
            this.buttonPayments.Name = "buttonPayments";
            this.buttonPayments.Ptr = 47;
            this.buttonPayments.Size = new System.Drawing.Size(160, 60);
            this.buttonPayments.TabIndex = 19;
            this.buttonPayments.Clicked += new System.EventHandler(this.buttonPaids_Clicked);
            // 
            // buttonDrawer
            // 
            this.buttonDrawer.Location = new System.Drawing.Point(0, 60);
            this.buttonDrawer.Name = "buttonDrawer";
            this.buttonDrawer.Ptr = 46;
            this.buttonDrawer.Size = new System.Drawing.Size(80, 60);
            this.buttonDrawer.TabIndex = 18;
            this.buttonDrawer.Clicked += new System.EventHandler(this.buttonDrawer_Clicked);
            // 
            // holderFirst
            // 
            this.holderFirst.Controls.Add(this.buttonAdditional);
            this.holderFirst.Controls.Add(this.pushReceiptList);
            this.holderFirst.Controls.Add(this.buttonVoid);
            this.holderFirst.Location = new System.Drawing.Point(0, 0);
            this.holderFirst.Name = "holderFirst";
            this.holderFirst.Size = new System.Drawing.Size(240, 60);
            this.holderFirst.TabIndex = 23;
            // 
            // buttonAdditional
            // 
            this.buttonAdditional.Location = new System.Drawing.Point(160, 0);
            this.buttonAdditional.Name = "buttonAdditional";
            this.buttonAdditional.Ptr = 42;
            this.buttonAdditional.Size = new System.Drawing.Size(80, 60);
            this.buttonAdditional.TabIndex = 14;
            this.buttonAdditional.Clicked += new System.EventHandler(this.buttonAdditional_Clicked);
            // 
            // pushReceiptList
            // 
            this.pushReceiptList.Enabled = false;
            this.pushReceiptList.Location = new System.Drawing.Point(80, 0);
            this.pushReceiptList.Name = "pushReceiptList";
            this.pushReceiptList.Ptr = 41;
            this.pushReceiptList.Size = new System.Drawing.Size(80, 60);
            this.pushReceiptList.TabIndex = 13;
            this.pushReceiptList.PushChanged += new System.EventHandler(this.pushReceipt_PushChanged);
            // 
            // buttonVoid
            // 
            this.buttonVoid.Enabled = false;
            this.buttonVoid.Location = new System.Drawing.Point(0, 0);
            this.buttonVoid.Name = "buttonVoid";
            this.buttonVoid.Ptr = 40;
            this.buttonVoid.Size = new System.Drawing.Size(80, 60);
            this.buttonVoid.TabIndex = 12;
            this.buttonVoid.Clicked += new System.EventHandler(this.buttonDelete_Clicked);
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.shortcutsMaster);
            this.panelLeft.Controls.Add(this.groupsMaster);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(320, 600);
            this.panelLeft.TabIndex = 1;
            // 
            // shortcutsMaster
            // 
            this.shortcutsMaster.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.shortcutsMaster.Location = new System.Drawing.Point(104, 0);
            this.shortcutsMaster.Master = false;
            this.shortcutsMaster.Name = "shortcutsMaster";
            this.shortcutsMaster.Size = new System.Drawing.Size(216, 600);
            this.shortcutsMaster.TabIndex = 1;
            this.shortcutsMaster.Mastered += new System.EventHandler(this.shortcutsMaster_Mastered);
            this.shortcutsMaster.CurrentChanged += new System.EventHandler(this.shortcutsMaster_CurrentChanged);
            // 
            // groupsMaster
            // 
            this.groupsMaster.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupsMaster.Location = new System.Drawing.Point(0, 0);
            this.groupsMaster.Name = "groupsMaster";
            this.groupsMaster.Size = new System.Drawing.Size(104, 600);
            this.groupsMaster.TabIndex = 0;
            this.groupsMaster.Mastered += new System.EventHandler(this.groupsMaster_Mastered);
            this.groupsMaster.CurrentChanged += new System.EventHandler(this.groupsMaster_CurrentChanged);
            // 
            // pageStart
            // 
            this.pageStart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageStart.Controls.Add(this.digitsStart);
            this.pageStart.Controls.Add(this.textInputStart);
            this.pageStart.Controls.Add(this.holderStart);
            this.pageStart.Location = new System.Drawing.Point(0, 0);
            this.pageStart.Name = "pageStart";
            this.pageStart.Size = new System.Drawing.Size(800, 600);
            this.pageStart.TabIndex = 2;
            // 
            // digitsStart
            // 
            this.digitsStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsStart.Location = new System.Drawing.Point(280, 360);
            this.digitsStart.Name = "digitsStart";
            this.digitsStart.Size = new System.Drawing.Size(240, 240);
            this.digitsStart.TabIndex = 11;
            // 
            // textInputStart
            // 
            this.textInputStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.textInputStart.Location = new System.Drawing.Point(160, 180);
            this.textInputStart.Masked = true;
            this.textInputStart.Name = "textInputStart";
            this.textInputStart.Size = new System.Drawing.Size(480, 140);
            this.textInputStart.TabIndex = 10;
            this.textInputStart.EditsEnter += new System.EventHandler(this.passwordStart_EditsEnter);
            // 
            // holderStart
            // 
            this.holderStart.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.holderStart.Controls.Add(this.buttonExit);
            this.holderStart.Controls.Add(this.buttonPricesStart);
            this.holderStart.Controls.Add(this.buttonLocal);
            this.holderStart.Controls.Add(this.buttonReports);
            this.holderStart.Controls.Add(this.buttonLpfrInfo);
            this.holderStart.Location = new System.Drawing.Point(200, 0);
            this.holderStart.Name = "holderStart";
            this.holderStart.Size = new System.Drawing.Size(500, 40);
            this.holderStart.TabIndex = 0;
            // 
            // buttonPricesStart
            // 
            this.buttonPricesStart.Location = new System.Drawing.Point(100, 0);
            this.buttonPricesStart.Name = "buttonPricesStart";
            this.buttonPricesStart.Ptr = 45;
            this.buttonPricesStart.Size = new System.Drawing.Size(100, 40);
            this.buttonPricesStart.TabIndex = 9;
            this.buttonPricesStart.Clicked += new System.EventHandler(this.buttonPricesStart_Clicked);
            // 
            // buttonLpfrInfo
            // 
            this.buttonLpfrInfo.Location = new System.Drawing.Point(400, 0);
            this.buttonLpfrInfo.Name = "buttonLpfrInfo";
            this.buttonLpfrInfo.Ptr = 911;
            this.buttonLpfrInfo.Size = new System.Drawing.Size(100, 40);
            this.buttonLpfrInfo.TabIndex = 8;
            this.buttonLpfrInfo.Visible = false;
            this.buttonLpfrInfo.Clicked += new System.EventHandler(this.buttonLpfrInfo_Clicked);
            // 
            // buttonReports
            // 
            this.buttonReports.Location = new System.Drawing.Point(300, 0);
            this.buttonReports.Name = "buttonReports";
            this.buttonReports.Ptr = 53;
            this.buttonReports.Size = new System.Drawing.Size(100, 40);
            this.buttonReports.TabIndex = 8;
            this.buttonReports.Clicked += new System.EventHandler(this.buttonReports_Clicked);
            // 
            // buttonLocal
            // 
            this.buttonLocal.Location = new System.Drawing.Point(200, 0);
            this.buttonLocal.Name = "buttonReports";
            this.buttonLocal.Ptr = 449;
            this.buttonLocal.Size = new System.Drawing.Size(100, 40);
            this.buttonLocal.TabIndex = 8;
            this.buttonLocal.Clicked += new System.EventHandler(this.buttonLocal_Clicked);
            // 
            // buttonExit
            // 
            this.buttonExit.Location = new System.Drawing.Point(0, 0);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Ptr = 36;
            this.buttonExit.Size = new System.Drawing.Size(100, 40);
            this.buttonExit.TabIndex = 7;
            this.buttonExit.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // Master
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.pageStart);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelRight);
            this.Name = "Master";
            this.panelRight.ResumeLayout(false);
            this.receiptsMaster.ResumeLayout(false);
            this.holderMaster.ResumeLayout(false);
            this.holderSecond.ResumeLayout(false);
            this.holderFirst.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.pageStart.ResumeLayout(false);
            this.holderStart.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }

    internal class DiscountDialog : Base {
        /// <summary>
        /// Stays 0.00 unless an entry is confirmed through offsOff_EditsEnter.
        /// </summary>
        public decimal Result = 0.00m;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Offs offsOff;
        private Albeno.Pos.UI.Controls.Digits digitsOff;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Without touch input the end button and keypad are hidden. Setting the keypad's Owner
        /// links its key presses to offsOff.
        /// </summary>
        public DiscountDialog(string message, decimal last) {
            InitializeComponent();
            if (!Touch) {
                buttonEnd.Visible = digitsOff.Visible = false;
            }
            offsOff.Set(message, last);
            digitsOff.Owner = offsOff;
        }
        private void InitializeComponent() {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.offsOff = new Albeno.Pos.UI.Controls.Offs();
            this.digitsOff = new Albeno.Pos.UI.Controls.Digits();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonEnd.Location = new System.Drawing.Point(350, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // offsOff
            // 
            this.offsOff.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.offsOff.Location = new System.Drawing.Point(160, 180);
            this.offsOff.Name = "offsOff";
            this.offsOff.Size = new System.Drawing.Size(480, 140);
            this.offsOff.TabIndex = 9;
            this.offsOff.EditsEnter += new System.EventHandler(this.offsOff_EditsEnter);
            // 
            // digitsOff
            // 
            this.digitsOff.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsOff.Location = new System.Drawing.Point(280, 360);
            this.digitsOff.Name = "digitsOff";
            this.digitsOff.Size = new System.Drawing.Size(240, 240);
            this.digitsOff.TabIndex = 10;
            // 
            // DiscountDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.digitsOff);
            this.Controls.Add(this.offsOff);
            this.Controls.Add(this.buttonEnd);
            this.Name = "Rights";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
        private void buttonEnd_Clicked(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void offsOff_EditsEnter(object sender, EventArgs e) {
            // decimal.Round uses banker's rounding, so 12.345 becomes 12.34 and 12.355 becomes
            // 12.36.
            Result = decimal.Round(offsOff.Off, 2);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each key override forwards to the keypad and returns true.
        /// </summary>
        protected override bool OnDecimal() {
            digitsOff.OnDecimal();
            return true;
        }
        protected override bool OnDelete() {
            digitsOff.OnDelete();
            return true;
        }
        protected override bool OnDigit(char digit) {
            digitsOff.OnDigit(digit);
            return true;
        }
        protected override bool OnEnter() {
            digitsOff.OnEnter();
            return true;
        }
        protected override bool OnEscape() {
            // Escape reuses the end button's handler, so it closes with Cancel and leaves Result
            // unchanged.
            buttonEnd_Clicked(null, null);
            return true;
        }
    }
}
