/*
 * Shows a three-tab monitor of the fiscal device's state in a full-window results list, under a
 * red header band painted by OnPaint. The selected tab is held in the current field, which starts
 * at Status. Arrow keys, Page Up/Page Down and the three tab buttons change it. SetObject then
 * highlights the matching button, and one of FillStatus, FillBe or FillConfig rebuilds the shared
 * resultsStatus collection and hands it to resultsSearch. Every row value comes from the one
 * LpfrInfoHelper made in the constructor, read at the moment the tab is filled. The form closes
 * through the End button, either by click or by Escape.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Graphics = Albeno.Pos.UI.Graphics;

    /// <summary>
    /// LPFR INFO
    /// </summary>
    internal class LpfrInfo : Base
    {
        /// <summary>
        /// The current
        /// </summary>
        private LpfrInfoType current;

        /// <summary>
        /// The btn status
        /// </summary>
        private Albeno.Pos.UI.Controls.ButtonText btnStatus;

        /// <summary>
        /// The btn secure element
        /// </summary>
        private Albeno.Pos.UI.Controls.ButtonText btnSecureElement;

        /// <summary>
        /// The btn configuration
        /// </summary>
        private Albeno.Pos.UI.Controls.ButtonText btnConfiguration;

        /// <summary>
        /// The button end
        /// </summary>
        private Albeno.Pos.UI.Controls.Button buttonEnd;

        /// <summary>
        /// The results search
        /// </summary>
        private Albeno.Pos.UI.Controls.Results resultsSearch;

        /// <summary>
        /// The lpfr info helper
        /// </summary>
        private LpfrInfoHelper lpfrInfoHelper;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// The header
        /// </summary>
        private const string header = "L-PFR MONITOR (lite)";

        /// <summary>
        /// The label status
        /// </summary>
        private const string labelStatus = "Status";

        /// <summary>
        /// The label be
        /// </summary>
        private const string labelBe = "Bezbednosni element";

        /// <summary>
        /// The label config
        /// </summary>
        private const string labelConfig = "Podešavanja";

        /// <summary>
        /// The results status
        /// </summary>
        private Albeno.Pos.Search.ResultCollection resultsStatus = new Albeno.Pos.Search.ResultCollection();

        /// <summary>
        /// LPFR INFO TYPE
        /// </summary>
        internal enum LpfrInfoType
        {
            /// <summary>
            /// Status
            /// </summary>
            Status = 0,

            /// <summary>
            /// Secure element
            /// </summary>
            SecureElement = 1,

            /// <summary>
            /// Configuration
            /// </summary>
            Configuration = 2,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LpfrInfo" /> class.
        /// </summary>
        public LpfrInfo()
        {
            // Double buffering with user painting keeps the header band drawn in OnPaint from
            // flickering when the form repaints.
            this.SetStyle(
                ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, 
                true);

            // Every later line of the constructor uses controls created here, so this call has to
            // come first.
            this.InitializeComponent();

            // Created before SetDataSet below, because every Fill method reads from this helper
            // and would throw a NullReferenceException if the field were still null.
            this.lpfrInfoHelper = new LpfrInfoHelper();

            // Replaces the RegularPreview model set inside InitializeComponent, so it only takes
            // effect because it runs after that call.
            this.resultsSearch.ResultExtendedPreviewModel = UI.Controls.ResultExtendedPreviewModel.HighLightSymbols;

            this.btnStatus.TextDisplay = labelStatus;
            this.btnSecureElement.TextDisplay = labelBe;
            this.btnConfiguration.TextDisplay = labelConfig;

            // current still holds its default, Status (0), so the first view highlights the Status
            // button and shows the status rows. SetDataSet also calls SetObject itself, so the
            // highlight is applied twice with the same value.
            this.SetObject(this.current);
            this.SetDataSet(this.current);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.btnStatus = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSecureElement = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnConfiguration = new Albeno.Pos.UI.Controls.ButtonText();
            this.SuspendLayout();

            this.buttonEnd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.buttonEnd.Location = new System.Drawing.Point(676, 46);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 37;
            this.buttonEnd.Size = new System.Drawing.Size(120, 33);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);

            this.resultsSearch.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.resultsSearch.Location = new System.Drawing.Point(4, 85);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(792, 511);
            this.resultsSearch.TabIndex = 62;

            this.btnStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.btnStatus.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnStatus.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnStatus.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnStatus.Location = new System.Drawing.Point(4, 46);
            this.btnStatus.Name = "btnStatus";
            this.btnStatus.PressedColor = System.Drawing.Color.White;
            this.btnStatus.Size = new System.Drawing.Size(120, 33);
            this.btnStatus.TabIndex = 63;
            this.btnStatus.TextDisplay = labelStatus;
            this.btnStatus.Clicked += new System.EventHandler(this.btnStatus_Clicked);

            this.btnSecureElement.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
            this.btnSecureElement.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSecureElement.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSecureElement.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSecureElement.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSecureElement.ForeColor = System.Drawing.Color.Black;
            this.btnSecureElement.Location = new System.Drawing.Point(129, 46);
            this.btnSecureElement.Name = "btnSecureElement";
            this.btnSecureElement.PressedColor = System.Drawing.Color.White;
            this.btnSecureElement.Ptr = 1;
            this.btnSecureElement.Size = new System.Drawing.Size(182, 33);
            this.btnSecureElement.TabIndex = 64;
            this.btnSecureElement.TextDisplay = labelBe;
            this.btnSecureElement.Clicked += new System.EventHandler(this.btnSecureElement_Clicked);

            this.btnConfiguration.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
            this.btnConfiguration.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnConfiguration.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnConfiguration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnConfiguration.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnConfiguration.ForeColor = System.Drawing.Color.Black;
            this.btnConfiguration.Location = new System.Drawing.Point(316, 46);
            this.btnConfiguration.Name = "btnConfiguration";
            this.btnConfiguration.PressedColor = System.Drawing.Color.White;
            this.btnConfiguration.Ptr = 2;
            this.btnConfiguration.Size = new System.Drawing.Size(120, 33);
            this.btnConfiguration.TabIndex = 65;
            this.btnConfiguration.TextDisplay = labelConfig;
            this.btnConfiguration.Clicked += new System.EventHandler(this.btnConfiguration_Clicked);

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnConfiguration);
            this.Controls.Add(this.btnSecureElement);
            this.Controls.Add(this.btnStatus);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonEnd);
            this.Name = "LpfrInfo";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Override PAINT
        /// </summary>
        /// <param name="e">The arguments e</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The band covers the top 37 pixels across the full width; the tab buttons start at y
            // 46, just below it.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, this.Width - 1, 37);

            // The header is centred in a 20-pixel strip starting at y 7, inside the band, and the
            // strip follows the current Width when the form is resized.
            e.Graphics.DrawString(
                header,
                Albeno.Pos.UI.Graphics.Fonts.Bold8,
                Albeno.Pos.UI.Graphics.Brushes.White,
                new RectangleF(1, 7, this.Width - 2, 20),
                Albeno.Pos.UI.Graphics.Formats.Center);
        }

        /// <summary>
        /// Handles the Clicked event of the buttonEnd control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            // Both the End button and Escape reach this handler.
            this.Close();

            // Buffer is reset to an empty string after Close has been called.
            this.Buffer = string.Empty;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Boolean</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on the Dispose() path and only if it was ever created.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Override ON ESCAPE
        /// </summary>
        /// <returns>Boolean</returns>
        protected override bool OnEscape()
        {
            // Escape reuses the End handler with null arguments, which the handler never reads, so
            // both paths close the form and clear Buffer in the same way.
            this.buttonEnd_Clicked(null, null);
            // Returns true for Escape, whereas OnArrow returns false for every key.
            return true;
        }

        /// <summary>
        /// Gets or sets Buffer
        /// </summary>
        [Browsable(false)]
        public string Buffer { get; set; }

        /// <summary>
        /// Override ON ARROW
        /// </summary>
        /// <param name="keys">The arguments keys</param>
        /// <returns>Boolean</returns>
        protected override bool OnArrow(Keys keys)
        {
            // The results list receives every key first, before the tab logic below looks at it.
            this.resultsSearch.OnArrow(keys);

            switch (keys)
            {
                // Page Up jumps straight to the first tab and Page Down to the last.
                case Keys.Prior:
                    this.current = LpfrInfoType.Status;
                    break;
                case Keys.Next:
                    this.current = LpfrInfoType.Configuration;
                    break;
                case Keys.Left:
                    // The end checks keep LpfrInfoTypeNavigator inside 0 to 2: Left at Status and
                    // Right at Configuration leave current unchanged. For example, at
                    // SecureElement (1) Left gives Status (0), and a second Left does nothing.
                    if (this.current != LpfrInfoType.Status)
                    {
                        this.current = this.LpfrInfoTypeNavigator(this.current, false);
                    }

                    break;
                case Keys.Right:
                    if (this.current != LpfrInfoType.Configuration)
                    {
                        this.current = this.LpfrInfoTypeNavigator(this.current, true);
                    }

                    break;
                default:
                    break;
            }

            // The four tab keys always rebuild the rows, even when current did not change.
            // Pressing Left on Status, for instance, reloads the status data and refreshes its
            // clock row. Any other key leaves the list as it is.
            if (keys == Keys.Prior || keys == Keys.Next || keys == Keys.Left || keys == Keys.Right)
            {
                this.SetDataSet(this.current);
            }

            // False is returned for every key, the tab keys included.
            return false;
        }

        /// <summary>
        /// LPFR Info Type navigator
        /// </summary>
        /// <param name="_current">LpfrInfoType</param>
        /// <param name="next">Next</param>
        /// <returns>LpfrInfoType</returns>
        private LpfrInfoType LpfrInfoTypeNavigator(LpfrInfoType _current, bool next)
        {
            // Relies on the enum values being consecutive (0, 1, 2) and does no range check of its
            // own; OnArrow guards both ends. For example, Configuration (2) with next false gives
            // 1, SecureElement.
            return (LpfrInfoType)((int)_current + (next ? 1 : -1));
        }

        /// <summary>
        /// Sets Object
        /// </summary>
        /// <param name="_current">The arguments current</param>
        private void SetObject(LpfrInfoType _current)
        {
            // Each button is told whether it matches _current, so exactly one tab gets the
            // highlight colour and bold font and the other two get the plain look.
            this.btnStatus.BackColor = this.SetObjectBackColor(_current == LpfrInfoType.Status);
            this.btnStatus.FontDisplay = this.SetObjectFont(_current == LpfrInfoType.Status);

            this.btnSecureElement.BackColor = this.SetObjectBackColor(_current == LpfrInfoType.SecureElement);
            this.btnSecureElement.FontDisplay = this.SetObjectFont(_current == LpfrInfoType.SecureElement);

            this.btnConfiguration.BackColor = this.SetObjectBackColor(_current == LpfrInfoType.Configuration);
            this.btnConfiguration.FontDisplay = this.SetObjectFont(_current == LpfrInfoType.Configuration);
        }

        /// <summary>
        /// Sets Object Back Color
        /// </summary>
        /// <param name="_current">Boolean</param>
        /// <returns>Color</returns>
        private Color SetObjectBackColor(bool _current)
        {
            if (_current)
            {
                // The selected colour equals the one InitializeComponent gives btnStatus, and the
                // other branch equals the two unselected buttons. The first SetObject call
                // therefore leaves the initial layout looking the same.
                return System.Drawing.Color.FromArgb(
                    ((int)(((byte)(255)))),
                    ((int)(((byte)(198)))),
                    ((int)(((byte)(107)))));
            }

            return System.Drawing.Color.FromArgb(
                    ((int)(((byte)(184)))),
                    ((int)(((byte)(181)))),
                    ((int)(((byte)(169)))));
        }

        /// <summary>
        /// Sets Object Font
        /// </summary>
        /// <param name="_current">Boolean</param>
        /// <returns>Font</returns>
        private Font SetObjectFont(bool _current)
        {
            if (_current)
            {
                // Bold marks the selected tab and Regular the others, matching the colour choice
                // made in SetObjectBackColor.
                return Albeno.Pos.UI.Graphics.Fonts.Bold8;
            }

            return Albeno.Pos.UI.Graphics.Fonts.Regular8;
        }

        /// <summary>
        /// Sets Data Set
        /// </summary>
        /// <param name="_current">LpfrInfoType</param>
        private void SetDataSet(LpfrInfoType _current)
        {
            // This highlights this.current rather than _current. Every caller passes this.current,
            // so the highlight and the filled rows agree only as long as that stays so.
            this.SetObject(this.current);

            // SecureElement and Configuration each fill and return; any other value, Status
            // included, falls through to FillStatus.
            if (_current == LpfrInfoType.SecureElement)
            {
                this.FillBe();

                return;
            }

            if (_current == LpfrInfoType.Configuration)
            {
                this.FillConfig();

                return;
            }

            this.FillStatus();
        }

        /// <summary>
        /// Fills Status
        /// </summary>
        private void FillStatus()
        {
            // resultsStatus is one collection shared by all three fill methods. Each method clears
            // it before adding rows and then assigns it to resultsSearch.List.
            this.resultsStatus.Clear();
            // Section headings leave the value column empty and carry a one-element object array
            // holding null, the same as the plain rows below.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Podaci o uređaju".ToUpper(), string.Empty, new object[1]));
            // The timestamp is taken when the fill runs. It changes only when the rows are rebuilt
            // by a tab key, a click on another tab or the constructor; nothing refreshes it on a
            // timer.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Tekući datum i vreme:", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), new object[1]));

            // The LPFR status text goes in the value column; when that text is empty, the helper
            // returns NEAKTIVAN with a false flag.
            var status = this.lpfrInfoHelper.LPFRStatus();
            // The bool flag goes in the object array that plain rows leave empty, so these
            // rows carry pass or fail.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Status:", status.Info, new object[] { status.Status }));

            // For the four check rows, the helper's message is the label itself and the value
            // column stays empty.
            status = this.lpfrInfoHelper.CardReaderName();
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    " + status.Info, string.Empty, new object[] { status.Status }));

            status = this.lpfrInfoHelper.SEPresent();
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    " + status.Info, string.Empty, new object[] { status.Status }));

            status = this.lpfrInfoHelper.LPFRInitialized();
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    " + status.Info, string.Empty, new object[] { status.Status }));

            status = this.lpfrInfoHelper.PinEntered();
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    " + status.Info, string.Empty, new object[] { status.Status }));

            // Both helpers return a single space rather than throwing when their read fails.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Broj neposlatih računa:", this.lpfrInfoHelper.NumberOfUnsentDocuments(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Bezbednosni element ističe:", this.lpfrInfoHelper.SeExpireDate(), new object[1]));

            this.resultsSearch.List = this.resultsStatus;
        }

        /// <summary>
        /// Fills Be
        /// </summary>
        private void FillBe()
        {
            // This tab has no section heading and its labels are not indented. Each value comes
            // from a helper method that turns an empty field into a single space.
            this.resultsStatus.Clear();
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Korisnik:", this.lpfrInfoHelper.BusinessName(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "JID:", this.lpfrInfoHelper.Uid(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Prodajno mesto:", this.lpfrInfoHelper.LocationName(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "PIB:", this.lpfrInfoHelper.Tin(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Adresa:", this.lpfrInfoHelper.Address(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Opština:", this.lpfrInfoHelper.District(), new object[1]));
            // Both limits arrive already formatted with two decimals by the helper, or as zero in
            // that format if the read fails.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Trenutni limit:", this.lpfrInfoHelper.CurrentLimit(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Ukupan limit:", this.lpfrInfoHelper.TotalLimit(), new object[1]));

            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Poslednji fiskalizovani dokument", this.lpfrInfoHelper.LastInvoiceNumber(), new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "TaxCore okruženje", this.lpfrInfoHelper.TaxCoreEnvironment(), new object[1]));
            // Only the text of the user device name is shown and the helper's flag is dropped, so
            // a missing name appears as NEPOZNATO with no pass or fail mark.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Korisničko ime (user device name)", this.lpfrInfoHelper.UserDeviceName().Info, new object[1]));
            this.resultsSearch.List = this.resultsStatus;
        }

        /// <summary>
        /// Fills Config
        /// </summary>
        private void FillConfig()
        {
            this.resultsStatus.Clear();
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Pristupne adrese LPFR-a:".ToUpper(), string.Empty, new object[1]));

            // One indented row per access address follows the heading. A null, empty or unreadable
            // address list adds no rows here, so the licence row then comes straight after the
            // heading.
            var ipList = this.lpfrInfoHelper.WebSiteAddresses();
            foreach (var ip in ipList)
            {
                // The value column gets a single space rather than an empty string.
                this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    " + ip, " ", new object[1]));
            }

            var licence = this.lpfrInfoHelper.LicenceActivated();
            // Like the status checks, the licence row carries the helper's bool in its object
            // array.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    " + licence.Info, " ", new object[] { licence.Status }));

            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Podaci o L-PFR".ToUpper(), string.Empty, new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Verzija softvera:", this.lpfrInfoHelper.SoftwareVersion(), new object[1]));
            // The hardware version has no source and always shows a single space.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Verzija hardvera:", " ", new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Serijski broj:", this.lpfrInfoHelper.SerialNumber(), new object[1]));

            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "Podaci o proizvođaču".ToUpper(), string.Empty, new object[1]));
            // The manufacturer rows are fixed text and are not read from the helper.
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Ime:", "Vendor A.D.", new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Adresa:", "Primer ulica 1, Grad", new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    PIB:", "100000000", new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Matični broj:", "00000000", new object[1]));
            this.resultsStatus.Add(new Albeno.Pos.Search.Result(0, 0, "    Prijava problema:", "helpdesk@vendor.example", new object[1]));

            this.resultsSearch.List = this.resultsStatus;
        }

        /// <summary>
        /// Hande click event for Button Status
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event arguments</param>
        private void btnStatus_Clicked(object sender, EventArgs e)
        {
            // In design mode the click does nothing, so the helper is never queried there.
            if (this.DesignMode)
            {
                return;
            }

            // Clicking the tab already shown returns without reloading, unlike the tab keys, which
            // always rebuild the rows.
            if (this.current == LpfrInfoType.Status)
            {
                return;
            }

            // current is set before SetObject so that the highlight and later OnArrow steps start
            // from the clicked tab. These three steps do the same as SetDataSet(this.current).
            this.current = LpfrInfoType.Status;
            this.SetObject(this.current);

            this.FillStatus();
        }

        /// <summary>
        /// Hande click event for Button Secure Element
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event arguments</param>
        private void btnSecureElement_Clicked(object sender, EventArgs e)
        {
            // Same pattern as btnStatus_Clicked: a design-mode guard and a same-tab guard, then
            // highlight and fill.
            if (this.DesignMode)
            {
                return;
            }

            if (this.current == LpfrInfoType.SecureElement)
            {
                return;
            }

            this.current = LpfrInfoType.SecureElement;
            this.SetObject(this.current);

            this.FillBe();
        }

        /// <summary>
        /// Hande click event for Button Configuration
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event arguments</param>
        private void btnConfiguration_Clicked(object sender, EventArgs e)
        {
            // Same pattern as btnStatus_Clicked: a design-mode guard and a same-tab guard, then
            // highlight and fill.
            if (this.DesignMode)
            {
                return;
            }

            if (this.current == LpfrInfoType.Configuration)
            {
                return;
            }

            this.current = LpfrInfoType.Configuration;
            this.SetObject(this.current);

            this.FillConfig();
        }
    }
}
