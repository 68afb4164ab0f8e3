/*
 * Shows a screen for looking up journal entries of fiscal receipts, either by referential number,
 * by invoice number or by a date period, and for reprinting a chosen entry as a copy. The
 * inherited Ptr acts as the screen mode: at 0, keys go to the on-screen letter keyboard or digit
 * pad that fills the search fields, and at 1 they go to the results list. Pressing Enter in
 * whatSearch or dateEnd asks server.SelectJournalList for matching headers, and FillPageJournal
 * lists them and switches to mode 1. Moving through the list loads the full entry into
 * journalListItem, which the print path then turns into a copy fiscalization request. The back
 * action, Delete in mode 1, returns to mode 0 and restores the current search type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESIR_API;
using ESIR_API.Fiscals;
using ESIR_API.Hosts;
using Host = Albeno.Pos.Hosts.Host;
using IServer = ESIR_API.Hosts.IServer;
using Albeno.Fiscal.Srb;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Newtonsoft.Json;

namespace Albeno.Pos.UI.Forms
{
    internal class Journal : Base
    {
        /// <summary>
        /// The values are stored in btnSelector.Ptr and compared with it, so the button itself
        /// holds the current search type; the designer starts it at ReferentialNumber.
        /// </summary>
        internal enum SearchJournalType
        {
            ReferentialNumber = 899,
            Period = 900,
            InvoiceNo = 722
        }

        /// <summary>
        /// Rebuilt by FillPageJournal and given to resultsSearch as its list; get indexes it with
        /// the list's Current position, so both must describe the same entries.
        /// </summary>
        private readonly ResultCollection results = new ResultCollection();

        private Host Host;

        private bool _Records = true;

        public Result Result;

        private WhatInput whatSearch;
        private Letters lettersWhats;
        private Panel panelWhats;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Digits digitsMaster;

        [Browsable(false)]
        public string Buffer { get; set; }

        private int IdHeader;
        private Albeno.Pos.UI.Controls.ButtonText btnDash;
        private Albeno.Pos.UI.Controls.ButtonText btnSlash;
        private Albeno.Pos.UI.Controls.ButtonText btnSlashBack;
        private IServer server;
        private Albeno.Pos.UI.Controls.Date dateEnd;
        private Albeno.Pos.UI.Controls.Date dateStart;
        private Albeno.Pos.UI.Controls.Button btnSelector;
        /// <summary>
        /// Gives the PosNumber that is put in front of invoice-number searches.
        /// </summary>
        private Host host;
        private Panel pageJournals;
        private Results resultsSearch;
        private PictureBox pbQrCode;
        /// <summary>
        /// The entry now shown in the detail panel; SetJournalCurrent replaces it on each selection
        /// and btnPrintSelect_Clicked reads its Payload and references.
        /// </summary>
        private JournalListItem journalListItem;
        private NoEditRichTextBox tbJournal;
        /// <summary>
        /// Created only by the two-argument constructor and reused for every reprint.
        /// </summary>
        private IInvoiceRegister invoiceRegister;
        private Panel pBack;
        private Albeno.Pos.UI.Controls.Button btnSelectionBack;
        private Albeno.Pos.UI.Controls.Button btnPrintSelect;
        private Label lbReceiptNo;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Widens the designer's whatSearch limits of 2 to 30 characters to 0 to 65. The server,
        /// host and register are not set here, so search and print depend on the two-argument
        /// constructor.
        /// </summary>
        public Journal()
        {
            InitializeComponent();
            this.digitsMaster.Visible = false;
            this.lettersWhats.Owner = this.whatSearch;
            this.whatSearch.MinLength = 0;
            this.whatSearch.MaxLength = 65;
            this.btnDash.FontDisplay = Fonts.Bold14;
            this.btnSlash.FontDisplay = Fonts.Bold14;
            this.btnSlashBack.FontDisplay = Fonts.Bold14;
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreviewExtended;

            // The handler ignores changes unless Ptr is 1, so filling the list does not load
            // entries early.
            this.resultsSearch.CurrentChanged += resultsSearch_CurrentChanged;
        }

        public Journal(Host host, IServer server) : this()
        {
            this.host = host;
            this.server = server;
            invoiceRegister = new InvoiceRegister(this.server, new InvoiceRegisterControlNull());
        }

        /// <summary>
        /// btnSlash and btnSlashBack share btnDash_Clicked, which inserts each button's
        /// TextDisplay, so their Text of "-" does not affect what is typed.
        /// </summary>
        private void InitializeComponent()
        {
            this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
            this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
            this.panelWhats = new System.Windows.Forms.Panel();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.btnDash = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSlash = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSlashBack = new Albeno.Pos.UI.Controls.ButtonText();
            this.dateEnd = new Albeno.Pos.UI.Controls.Date();
            this.dateStart = new Albeno.Pos.UI.Controls.Date();
            this.btnSelector = new Albeno.Pos.UI.Controls.Button();
            this.pageJournals = new System.Windows.Forms.Panel();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.pbQrCode = new System.Windows.Forms.PictureBox();
            this.tbJournal = new Albeno.Pos.UI.Forms.NoEditRichTextBox();
            this.pBack = new System.Windows.Forms.Panel();
            this.lbReceiptNo = new System.Windows.Forms.Label();
            this.btnSelectionBack = new Albeno.Pos.UI.Controls.Button();
            this.btnPrintSelect = new Albeno.Pos.UI.Controls.Button();
            this.panelWhats.SuspendLayout();
            this.pageJournals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbQrCode)).BeginInit();
            this.pBack.SuspendLayout();
            this.SuspendLayout();
            // 
            // whatSearch
            // 
            this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.whatSearch.Location = new System.Drawing.Point(1, 39);
            this.whatSearch.MarkerLength = 0;
            this.whatSearch.MaxLength = 30;
            this.whatSearch.MinLength = 2;
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(799, 40);
            this.whatSearch.TabIndex = 10;
            this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
            // 
            // lettersWhats
            // 
            this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lettersWhats.Location = new System.Drawing.Point(10, 11);
            this.lettersWhats.Name = "lettersWhats";
            this.lettersWhats.Size = new System.Drawing.Size(780, 240);
            this.lettersWhats.TabIndex = 0;
            // 
            // panelWhats
            // 
            this.panelWhats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelWhats.Controls.Add(this.digitsMaster);
            this.panelWhats.Controls.Add(this.lettersWhats);
            this.panelWhats.Location = new System.Drawing.Point(0, 348);
            this.panelWhats.Name = "panelWhats";
            this.panelWhats.Size = new System.Drawing.Size(800, 251);
            this.panelWhats.TabIndex = 12;
            // 
            // digitsMaster
            // 
            this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsMaster.Location = new System.Drawing.Point(280, 11);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 12;
            this.digitsMaster.Visible = false;
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(647, 3);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(149, 33);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // btnDash
            // 
            this.btnDash.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnDash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnDash.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnDash.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnDash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnDash.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnDash.Location = new System.Drawing.Point(10, 312);
            this.btnDash.Name = "btnDash";
            this.btnDash.PressedColor = System.Drawing.Color.DarkGray;
            this.btnDash.Ptr = 590;
            this.btnDash.Size = new System.Drawing.Size(61, 36);
            this.btnDash.TabIndex = 14;
            this.btnDash.TabStop = false;
            this.btnDash.Text = "-";
            this.btnDash.TextDisplay = "-";
            this.btnDash.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // btnSlash
            // 
            this.btnSlash.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnSlash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSlash.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSlash.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSlash.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSlash.Location = new System.Drawing.Point(71, 312);
            this.btnSlash.Name = "btnSlash";
            this.btnSlash.PressedColor = System.Drawing.Color.DarkGray;
            this.btnSlash.Ptr = 590;
            this.btnSlash.Size = new System.Drawing.Size(59, 36);
            this.btnSlash.TabIndex = 15;
            this.btnSlash.TabStop = false;
            this.btnSlash.Text = "-";
            this.btnSlash.TextDisplay = "/";
            this.btnSlash.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // btnSlashBack
            // 
            this.btnSlashBack.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnSlashBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSlashBack.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSlashBack.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSlashBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSlashBack.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSlashBack.Location = new System.Drawing.Point(130, 312);
            this.btnSlashBack.Name = "btnSlashBack";
            this.btnSlashBack.PressedColor = System.Drawing.Color.DarkGray;
            this.btnSlashBack.Ptr = 590;
            this.btnSlashBack.Size = new System.Drawing.Size(61, 36);
            this.btnSlashBack.TabIndex = 16;
            this.btnSlashBack.TabStop = false;
            this.btnSlashBack.Text = "-";
            this.btnSlashBack.TextDisplay = "\\";
            this.btnSlashBack.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // dateEnd
            // 
            this.dateEnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateEnd.Location = new System.Drawing.Point(0, 78);
            this.dateEnd.Name = "dateEnd";
            this.dateEnd.Ptr = 137;
            this.dateEnd.Size = new System.Drawing.Size(800, 40);
            this.dateEnd.TabIndex = 17;
            this.dateEnd.Visible = false;
            this.dateEnd.EditsEnter += new System.EventHandler(this.dateEnd_EditsEnter);
            this.dateEnd.EditsDoubleDelete += new System.EventHandler(this.dateEnd_EditsDoubleDelete);
            // 
            // dateStart
            // 
            this.dateStart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateStart.Location = new System.Drawing.Point(0, 39);
            this.dateStart.Name = "dateStart";
            this.dateStart.Ptr = 136;
            this.dateStart.Size = new System.Drawing.Size(800, 40);
            this.dateStart.TabIndex = 18;
            this.dateStart.Visible = false;
            this.dateStart.EditsEnter += new System.EventHandler(this.dateStart_EditsEnter);
            // 
            // btnSelector
            // 
            this.btnSelector.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.btnSelector.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSelector.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSelector.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelector.Location = new System.Drawing.Point(4, 3);
            this.btnSelector.Name = "btnSelector";
            this.btnSelector.PressedColor = System.Drawing.Color.White;
            this.btnSelector.Ptr = 899;
            this.btnSelector.Size = new System.Drawing.Size(201, 33);
            this.btnSelector.TabIndex = 19;
            this.btnSelector.Clicked += new System.EventHandler(this.btnSelector_Clicked);
            // 
            // pageJournals
            // 
            this.pageJournals.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageJournals.Controls.Add(this.resultsSearch);
            this.pageJournals.Controls.Add(this.pbQrCode);
            this.pageJournals.Controls.Add(this.tbJournal);
            this.pageJournals.Controls.Add(this.pBack);
            this.pageJournals.Location = new System.Drawing.Point(1, 39);
            this.pageJournals.Name = "pageJournals";
            this.pageJournals.Size = new System.Drawing.Size(799, 561);
            this.pageJournals.TabIndex = 20;
            this.pageJournals.Visible = false;
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(3, 3);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(415, 555);
            this.resultsSearch.TabIndex = 62;
            // 
            // pbQrCode
            // 
            this.pbQrCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pbQrCode.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pbQrCode.Location = new System.Drawing.Point(514, 357);
            this.pbQrCode.Name = "pbQrCode";
            this.pbQrCode.Size = new System.Drawing.Size(200, 200);
            this.pbQrCode.TabIndex = 61;
            this.pbQrCode.TabStop = false;
            // 
            // tbJournal
            // 
            this.tbJournal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbJournal.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbJournal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbJournal.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.tbJournal.ForeColor = System.Drawing.Color.Black;
            this.tbJournal.Location = new System.Drawing.Point(435, 7);
            this.tbJournal.Name = "tbJournal";
            this.tbJournal.ReadOnly = true;
            this.tbJournal.ShortcutsEnabled = false;
            this.tbJournal.Size = new System.Drawing.Size(355, 325);
            this.tbJournal.TabIndex = 60;
            this.tbJournal.TabStop = false;
            this.tbJournal.Text = "";
            this.tbJournal.WordWrap = false;
            //
            // pBack
            //
            this.pBack.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pBack.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pBack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pBack.Controls.Add(lbReceiptNo);
            this.pBack.Location = new System.Drawing.Point(424, 3);
            this.pBack.Name = "pBack";
            this.pBack.Size = new System.Drawing.Size(372, 555);
            this.pBack.TabIndex = 63;
            //
            // lbReceiptNo
            //
            this.lbReceiptNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom)
                                                                             | (System.Windows.Forms.AnchorStyles.Right))));
            this.lbReceiptNo.BorderStyle = BorderStyle.FixedSingle;
            this.lbReceiptNo.Location = new System.Drawing.Point(3, 332);
            this.lbReceiptNo.Name = "lbReceiptNo";
            this.lbReceiptNo.Size = new System.Drawing.Size(364, 19);
            this.lbReceiptNo.TabIndex = 0;
            this.lbReceiptNo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnSelectionBack
            // 
            this.btnSelectionBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnSelectionBack.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSelectionBack.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSelectionBack.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectionBack.Location = new System.Drawing.Point(4, 3);
            this.btnSelectionBack.Name = "btnSelectionBack";
            this.btnSelectionBack.PressedColor = System.Drawing.Color.White;
            this.btnSelectionBack.Ptr = 37;
            this.btnSelectionBack.Size = new System.Drawing.Size(201, 33);
            this.btnSelectionBack.TabIndex = 23;
            this.btnSelectionBack.Visible = false;
            this.btnSelectionBack.Clicked += new System.EventHandler(this.btnSelectionBack_Clicked);
            // 
            // btnPrintSelect
            // 
            this.btnPrintSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrintSelect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.btnPrintSelect.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnPrintSelect.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnPrintSelect.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnPrintSelect.Location = new System.Drawing.Point(425, 3);
            this.btnPrintSelect.Name = "btnPrintSelect";
            this.btnPrintSelect.PressedColor = System.Drawing.Color.White;
            this.btnPrintSelect.Ptr = 901;
            this.btnPrintSelect.Size = new System.Drawing.Size(203, 33);
            this.btnPrintSelect.TabIndex = 24;
            this.btnPrintSelect.TabStop = false;
            this.btnPrintSelect.Visible = false;
            this.btnPrintSelect.Clicked += new System.EventHandler(this.btnPrintSelect_Clicked);
            // 
            // Journal
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnPrintSelect);
            this.Controls.Add(this.pageJournals);
            this.Controls.Add(this.btnSelector);
            this.Controls.Add(this.dateStart);
            this.Controls.Add(this.dateEnd);
            this.Controls.Add(this.btnSlashBack);
            this.Controls.Add(this.btnSlash);
            this.Controls.Add(this.btnDash);
            this.Controls.Add(this.panelWhats);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.whatSearch);
            this.Controls.Add(this.btnSelectionBack);
            this.Name = "Journal";
            this.panelWhats.ResumeLayout(false);
            this.pageJournals.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbQrCode)).EndInit();
            this.pBack.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints the 37-pixel band at the top behind btnSelector, btnPrintSelect and
            // buttonEnd.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, Width - 1, 37);
        }

        /// <summary>
        /// Also reached through Escape from either mode.
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            Close();
            Buffer = string.Empty;
        }

        private void whatSearch_EditsEnter(object sender, EventArgs e)
        {
            // Searches run only in search mode.
            if (DesignMode || Ptr != 0)
            {
                return;
            }
            if (whatSearch.Buffer.Length > 0)
            {
                IList<JournalListHeader> journalList = new List<JournalListHeader>();
                JournalListItem JournalListItem = new JournalListItem();
                ESIR_API.Errors error;
                string Search = whatSearch.Buffer;
                // An invoice-number search is wrapped with the POS number, e.g. PosNumber 3 and
                // typed 15 give "[3-15]", and the last argument tells the server it is an
                // invoice-number lookup.
                if (btnSelector.Ptr == (int)SearchJournalType.InvoiceNo)
                {
                    Search = string.Format("[{0}-{1}]", host.PosNumber, Search);
                }
                error = server.SelectJournalList(Search, ref JournalListItem, ref journalList, btnSelector.Ptr == (int)SearchJournalType.InvoiceNo);
                // The input is cleared before the result is checked, so the user starts over after
                // a failure as well as after a success.
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnDelete();
                }
                if (digitsMaster.Visible)
                {
                    digitsMaster.OnDelete();
                }
                if (error != null)
                {
                    Message.Show(this, Strings.List[2], Search, error.Message);
                    return;
                }
                // A null or empty list counts as no match; the results page stays hidden and the
                // mode stays 0.
                if (journalList == null || journalList.Count == 0)
                {
                    Message.Show(this, Strings.List[2], Search, Strings.List[719]);
                    return;
                }
                FillPageJournal(journalList);
            }
        }

        /// <summary>
        /// Moves period entry back to the start date by making dateStart the master and pointing
        /// the digit pad at it. FillPageJournal also calls this to reset the period fields for the
        /// next search.
        /// </summary>
        private void dateEnd_EditsDoubleDelete(object sender, EventArgs e)
        {
            if (DesignMode || Ptr != 0)
            {
                return;
            }
            dateStart.Master = true;
            digitsMaster.Owner = dateStart;
            dateEnd.Master = false;
        }

        /// <summary>
        /// Runs the period search. Equal dates are allowed because only an end strictly before the
        /// start is rejected; the "dd.MM.yyyy - dd.MM.yyyy" text built below is used only in
        /// messages.
        /// </summary>
        private void dateEnd_EditsEnter(object sender, EventArgs e)
        {
            if (DesignMode || Ptr != 0)
            {
                return;
            }
            DateTime DateStart = dateStart.Buffer;
            DateTime DateEnd = dateEnd.Buffer;
            if (DateEnd < DateStart)
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[138]);
                return;
            }
            IList<JournalListHeader> journalList = new List<JournalListHeader>();
            JournalListItem JournalListItem = new JournalListItem();
            ESIR_API.Errors error;
            error = server.SelectJournalList(DateStart, DateEnd, ref JournalListItem, ref journalList);
            string Search = string.Format("{0} - {1}", DateStart.ToString("dd.MM.yyyy"), DateEnd.ToString("dd.MM.yyyy"));
            if (error != null)
            {
                Message.Show(this, Strings.List[2], Search, error.Message);
                return;
            }
            if (journalList == null || journalList.Count == 0)
            {
                Message.Show(this, Strings.List[2], Search, Strings.List[719]);
                return;
            }
            FillPageJournal(journalList);
        }

        /// <summary>
        /// Completes the first step of period entry: Enter on the start date hands the digit pad to
        /// dateEnd, Enter there runs the search, and a double delete on dateEnd goes back.
        /// </summary>
        private void dateStart_EditsEnter(object sender, EventArgs e)
        {
            if (DesignMode || Ptr != 0)
            {
                return;
            }
            dateEnd.Master = true;
            digitsMaster.Owner = dateEnd;
            dateStart.Master = false;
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
        /// In each key override, mode 0 forwards the key to whichever input control is visible;
        /// returning true marks the key as handled.
        /// </summary>
        protected override bool OnBoard()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnBoard();
                }
            }
            return true;
        }

        protected override bool OnDelete()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnDelete();
                }
                if (digitsMaster.Visible)
                {
                    digitsMaster.OnDelete();
                }
            }
            else
            {
                // In results mode Delete works as the back button.
                btnSelectionBack_Clicked(null, null);
            }
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnDigit(digit);
                }
                if (digitsMaster.Visible)
                {
                    digitsMaster.OnDigit(digit);
                }
            }
            return true;
        }

        protected override bool OnEnter()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnEnter();
                }
                if (digitsMaster.Visible)
                {
                    digitsMaster.OnEnter();
                }
            }
            return true;
        }

        protected override bool OnEscape()
        {
            // Closes the screen from either mode.
            buttonEnd_Clicked(null, null);
            return true;
        }

        protected override bool OnLetter(char letter)
        {
            if (Ptr == 0 && lettersWhats.Visible)
            {
                lettersWhats.OnLetter(letter);
            }
            return true;
        }

        protected override bool OnSpecial(char character)
        {
            // Typed separators reach whatSearch only in the referential-number type, where the
            // letter keyboard is visible.
            if (Ptr == 0 && lettersWhats.Visible && IsSpecialCharAllowed(character))
            {
                lettersWhats.OnPacket(character.ToString());
            }
            return true;
        }

        // char '/', '-' , '\\'
        private bool IsSpecialCharAllowed(char character)
        {
            // The same three characters the on-screen separator buttons insert.
            if (character.ToString() == "-"
                || character.ToString() == "/"
                || character.ToString() == "\\"
            )
            {
                return true;
            }
            return false;
        }


        protected override bool OnArrow(Keys keys)
        {
            // In results mode arrows move through the list and false is still returned.
            if (Ptr == 1)
            {
                resultsSearch.OnArrow(keys);
            }
            else
            {
                // In search mode PageUp or Left cycles the search type; passing this as the sender
                // makes btnSelector_Clicked advance rather than re-apply.
                switch (keys)
                {
                    case Keys.PageUp:
                    case Keys.Left:
                        btnSelector_Clicked(this, null);
                        return true;
                }
            }
            return false;
        }

        protected override bool OnSpace()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnSpace();
                }
            }
            return true;
        }

        protected override bool OnAlt(Keys keys)
        {
            if (Ptr == 1)
            {
                switch (keys)
                {
                    // Alt+F7 reprints the shown entry, but only in results mode.
                    case Keys.F7:
                        btnPrintSelect_Clicked(null, null);
                        break;
                }
            }
            return true;
        }


        #region Search

        /// <summary>
        /// Each of the three separator buttons sends its TextDisplay ("-", "/" or "\") through the
        /// letter keyboard into whatSearch.
        /// </summary>
        private void btnDash_Clicked(object sender, EventArgs e)
        {
            if (DesignMode || Ptr != 0)
            {
                return;
            }
            Albeno.Pos.UI.Controls.ButtonText button = sender as Albeno.Pos.UI.Controls.ButtonText;
            if (button != null)
            {
                lettersWhats.OnPacket(button.TextDisplay);
            }
        }

        /// <summary>
        /// Clears all three inputs and then chooses the search type. A non-null sender advances the
        /// cycle ReferentialNumber, InvoiceNo, Period and back to ReferentialNumber; a null sender,
        /// as from the back button, keeps the current type and only re-applies its layout.
        /// </summary>
        private void btnSelector_Clicked(object sender, EventArgs e)
        {
            if (DesignMode || Ptr != 0)
            {
                return;
            }

            dateStart.OnDelete();
            dateEnd.OnDelete();
            whatSearch.OnDelete();
            int ptr = (int)SearchJournalType.ReferentialNumber;
            if (sender != null)
            {
                // The three checks read btnSelector.Ptr, which changes only after them, so at most
                // one matches; e.g. at Period ptr becomes ReferentialNumber. A value outside the
                // enum falls back to ReferentialNumber.
                if (btnSelector.Ptr == (int)SearchJournalType.ReferentialNumber)
                {
                    ptr = (int)SearchJournalType.InvoiceNo;
                }
                if (btnSelector.Ptr == (int)SearchJournalType.InvoiceNo)
                {
                    ptr = (int)SearchJournalType.Period;
                }
                if (btnSelector.Ptr == (int)SearchJournalType.Period)
                {
                    ptr = (int)SearchJournalType.ReferentialNumber;
                }
            }
            else
            {
                ptr = btnSelector.Ptr;
            }
            btnSelector.Ptr = ptr;
            // Referential numbers use the letter keyboard plus separator buttons; invoice numbers
            // use the digit pad on whatSearch; a period swaps whatSearch for the two date fields
            // with the digit pad on dateStart.
            if (btnSelector.Ptr == (int)SearchJournalType.ReferentialNumber)
            {
                lettersWhats.Visible = true;
                digitsMaster.Visible = false;
                dateStart.Visible = false;
                dateEnd.Visible = false;
                whatSearch.Visible = true;
                lettersWhats.Owner = whatSearch;
                btnDash.Visible = true;
                btnSlash.Visible = true;
                btnSlashBack.Visible = true;
            }
            if (btnSelector.Ptr == (int)SearchJournalType.InvoiceNo)
            {
                lettersWhats.Visible = false;
                digitsMaster.Visible = true;
                dateStart.Visible = false;
                dateEnd.Visible = false;
                whatSearch.Visible = true;
                digitsMaster.Owner = whatSearch;
                btnDash.Visible = false;
                btnSlash.Visible = false;
                btnSlashBack.Visible = false;
            }
            if (btnSelector.Ptr == (int)SearchJournalType.Period)
            {
                lettersWhats.Visible = false;
                digitsMaster.Visible = true;
                whatSearch.Visible = false;
                dateStart.Visible = true;
                dateEnd.Visible = true;
                digitsMaster.Owner = dateStart;
                btnDash.Visible = false;
                btnSlash.Visible = false;
                btnSlashBack.Visible = false;
            }
            if (lettersWhats.Visible)
            {
                lettersWhats.OnDelete();
            }
            if (digitsMaster.Visible)
            {
                digitsMaster.OnDelete();
            }
            // Repaints the form with the new set of visible controls.
            Invalidate();
        }

        #endregion Search

        /// <summary>
        /// Switches to results mode. Before the list is built, it clears every input and resets
        /// period entry to the start date, so returning to search begins from blank fields.
        /// </summary>
        private void FillPageJournal(IList<JournalListHeader> journalList)
        {
            pageJournals.Visible = true;
            if (lettersWhats.Visible)
            {
                lettersWhats.OnDelete();
            }
            if (digitsMaster.Visible)
            {
                digitsMaster.OnDelete();
            }

            whatSearch.OnDelete();
            dateStart.OnDelete();
            dateEnd.OnDelete();
            dateEnd_EditsDoubleDelete(null, null);
            results.Clear();
            foreach (JournalListHeader journalListHeader in journalList)
            {
                // The header Id goes in the first two arguments; get later reads the entry's Ptr
                // and Tag. The total is written with two decimals and group separators set by
                // LocalFull, e.g. 1234.5 gives 1,234.50 or 1.234,50.
                results.Add(new Albeno.Pos.Search.Result(journalListHeader.Id, journalListHeader.Id, string.Format("{0}", 
                    journalListHeader.JournalDateTime), 
                    journalListHeader.JournalNumber, 
                    new object[] { 
                        journalListHeader.ReceiptNumber, 
                        journalListHeader.ReceiptTotal.ToString("#,##0.00", Albeno.Pos.Formats.Digits.LocalFull),
                        journalListHeader.InvoiceExtension}
                        ));
            }
            // The list is assigned while Ptr is still 0, so any CurrentChanged it raises is
            // ignored and get below loads the current entry once.
            resultsSearch.List = results;
            btnSelector.Visible = false;
            btnPrintSelect.Visible = true;
            btnSelectionBack.Visible = true;
            // From here keys go to the results list, Alt+F7 prints and Delete returns to search.
            Ptr = 1;
            get();
        }

        private void get()
        {
            // An entry whose Ptr is not positive clears the detail panel instead of querying the
            // server.
            if (results[resultsSearch.Current].Ptr > 0)
            {
                this.SetJournalCurrent(results[resultsSearch.Current].Tag);
            }
            else
            {
                this.SetJournalCurrent(string.Empty);
            }
        }

        private void resultsSearch_CurrentChanged(object sender, EventArgs e)
        {
            if (DesignMode || Ptr != 1)
            {
                return;
            }
            get();
        }

        /// <summary>
        /// Looks up one entry by the Tag text and shows its journal text, QR image and invoice
        /// number. journalListItem is replaced by a new empty item first, so a failed or empty
        /// lookup leaves nothing with a Payload to print.
        /// </summary>
        private void SetJournalCurrent(string document)
        {
            this.tbJournal.Suspend();
            this.pbQrCode.SuspendLayout();
            tbJournal.Text = string.Empty;
            pbQrCode.Image = null;
            lbReceiptNo.Text = string.Empty;
            journalListItem = new JournalListItem();
            if (string.IsNullOrEmpty(document))
            {
                return;
            }
            try
            {
                IList<JournalListHeader> journalList = new List<JournalListHeader>();
                // The same search call as the list search, with the invoice-number flag off, fills
                // journalListItem through ref.
                server.SelectJournalList(document, ref journalListItem, ref journalList, false);
                try
                {
                    // The QR image is shown only when VerifyUrl is set; VerificationQrCode is
                    // base64 image data, scaled to 195 by 195 to fit the 200 by 200 box.
                    if (!string.IsNullOrEmpty(journalListItem.VerifyUrl))
                    {
                        var qrCodeBinaryBase64ByteArray = Convert.FromBase64String(journalListItem.VerificationQrCode);
                        Image image;
                        using (MemoryStream memoryStream = new MemoryStream(qrCodeBinaryBase64ByteArray, 0, qrCodeBinaryBase64ByteArray.Length))
                        {
                            image = Image.FromStream(memoryStream, true);
                            // Copied into a new bitmap because an Image loaded from a stream needs
                            // that stream kept open, so the copy is made before it is disposed.
                            pbQrCode.Image = new Bitmap(image, new Size(195, 195));
                        }
                    }
                }
                catch
                {
                }
                // Reached even when the QR image fails, because that failure is caught by the
                // inner block.
                tbJournal.Text = journalListItem.Journal;
                lbReceiptNo.Text = journalListItem.InvoiceNo;
            }
            catch
            {
            }
            this.tbJournal.Resume();
            this.pbQrCode.ResumeLayout();
        }

        /// <summary>
        /// Restores search mode and passes a null sender so btnSelector_Clicked keeps the current
        /// search type while clearing its inputs.
        /// </summary>
        private void btnSelectionBack_Clicked(object sender, EventArgs e)
        {
            Ptr = 0;
            pageJournals.Visible = false;
            btnSelector.Visible = true;
            btnPrintSelect.Visible = false;
            btnSelectionBack.Visible = false;
            btnSelector_Clicked(null, null);
        }

        private void btnPrintSelect_Clicked(object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            // Nothing is printed until an entry with a stored request payload has been loaded.
            if (journalListItem == null || string.IsNullOrEmpty(journalListItem.Payload))
            {
                return;
            }
            // Payload is the stored JSON of the original request; its items, payment, buyer, date,
            // transaction type and cashier are reused for the copy.
            InvoiceFiscalizationRequest invoiceFiscalizationRequest = JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>
                (
                    journalListItem.Payload,
                    new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat,
                        Formatting = Formatting.Indented
                    }
                    );
            if (invoiceFiscalizationRequest == null)
            {
                return;
            }
            string invoiceNumber = journalListItem.InvoiceNo;

            // Builds a request of type Copy that carries the entry's invoice number and its
            // reference document and time, with a new Guid generated on each print.
            InvoiceFiscalizationRequestAll parameters
                = new InvoiceFiscalizationRequestAll(
                    invoiceFiscalizationRequest.buyerCostCenterId,
                    invoiceFiscalizationRequest.buyerId,
                    invoiceFiscalizationRequest.dateAndTimeOfIssue,
                    invoiceNumber,
                    InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy,
                    invoiceFiscalizationRequest.transactionType,
                    journalListItem.JIKR_DokumentReference,
                    journalListItem.DateTimeReference,
                    Guid.NewGuid(),
                    invoiceFiscalizationRequest.cashier
                    );
            // The shared register is reset before this receipt's items and payments are added, so
            // a second print starts from an empty register.
            invoiceRegister.ResetInvoice();
            invoiceRegister.RegisterReceiptItem(invoiceFiscalizationRequest.items);
            invoiceRegister.RegisterPayment(invoiceFiscalizationRequest.payment);
            parameters.NonFiscalText = journalListItem.NonFiscalText;
            ErrorInvoiceResponse errorInvoiceResponse
                = ESIR_API.Configuration.Fiscalize(parameters, invoiceRegister);
            ESIR_API.Errors error = errorInvoiceResponse.Error;
            // Only a failure is reported; a successful copy shows no message.
            if (error != null)
            {
                Message.Show(this, Strings.List[2], Strings.List[901], error.Message);
            }
        }
    }
}
