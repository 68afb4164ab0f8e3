/*
 * Shows the item and payment lines of a refund document so the user can confirm or cancel it. The
 * constructor turns each item and payment line into numbered rows for two result lists. It keeps
 * the header details and any loyalty card as read-only strings, which OnPaint draws straight onto
 * the form instead of using labels. Keys and both buttons lead to OnYes or OnNo, which set
 * DialogResult and close the form, but OnYes closes only once Permit.Show returns true. The
 * parameterized constructor chains to this() first, so the controls exist before their preview
 * models and lists are set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Confirmation form built on Base, whose key hooks (OnArrow, OnEnter, OnEscape, OnTab, OnAlt,
    /// OnYes, OnNo) are overridden below.
    /// </summary>
    class BacksDocumentImport : Base
    {
        const int border = 2;
        const int padding = 2;

        Albeno.Pos.UI.Controls.Button buttonEnd;
        Albeno.Pos.UI.Controls.Button buttonOk;

        bool proceed;
        Results resultsSearchPays;
        Results resultsSearch;
        
        Albeno.Pos.Search.ResultCollection results = new Albeno.Pos.Search.ResultCollection();
        Albeno.Pos.Search.ResultCollection resultsPays = new Albeno.Pos.Search.ResultCollection();
        /// <summary>
        /// Set once in the constructor and only read in OnPaint, so changing them needs a new form
        /// instance.
        /// </summary>
        readonly string receiptNumber;
        readonly string pointOfSaleNumber;
        readonly string pointOfSaleName;
        readonly string dateTimeEndReceipt;
        readonly string loyaltyCardNumber;
        readonly string loyaltyCardName;
        readonly string sectorName;

        System.ComponentModel.Container components;

        public BacksDocumentImport()
        {
            this.InitializeComponent();

            // Reading Handle here, after InitializeComponent, makes sure the window exists before
            // its extended style is read and rewritten.
            int style = NativeWinAPI.GetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE);
            // OR-ing keeps the existing extended styles and adds WS_EX_COMPOSITED, which has
            // Windows paint the form and its children double-buffered, bottom to top.
            style |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE, style);
        }

        /// <summary>
        /// Item rows follow the enumeration order of backs and payment rows follow the order of
        /// payment; an empty collection gives an empty list.
        /// </summary>
        public BacksDocumentImport(BackCollection backs, System.Collections.Generic.IList<PaymentInfo> payment, string sector_Name)
            : this()
        {
            this.resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.BillPreview;
            resultsSearchPays.ResultExtendedPreviewModel = ResultExtendedPreviewModel.Short;

            int position = 0;

            decimal total = 0;

            foreach (Back back in backs)
            {
                // Positions are numbered from 1 in enumeration order. The first argument of
                // Albeno.Pos.Search.Result is always 0 on this screen.
                position++;
                total += back.Count * back.PriceOff;
                // The amount column is Count * PriceOff rounded to two places with decimal.Round's
                // default to-even rule, e.g. 1.5 * 3.99 = 5.985 shows as 5.98. The extra columns
                // hold the quantity with three decimals after " x ", the unit price with two, and
                // three null slots.
                results.Add(new Albeno.Pos.Search.Result(
                    0,
                    position,
                    back.Name,
                    decimal.Round(back.Count * back.PriceOff, 2).ToString("N2", Formats.Digits.LocalFull),
                    new object[]
                    {
                        " x " + back.Count.ToString("N3", Formats.Digits.LocalFull),
                        back.PriceOff.ToString("N2", Formats.Digits.LocalFull),
                        null,
                        null,
                        null
                    }));
            }

            int paymentPosition = 0;

            foreach (PaymentInfo paymentLine in payment)
            {
                paymentPosition++;
                resultsPays.Add(new Albeno.Pos.Search.Result
                    (
                        0,
                        paymentPosition,
                        paymentLine.Name,
                        paymentLine.Payment.Total.ToString("N2", Formats.Digits.LocalFull)
                    ));

                // Only lines with CardsId above zero set the card fields, and a later such line
                // overwrites an earlier one. With no such line the fields stay null and OnPaint
                // skips the card panel.
                if (paymentLine.CardsId > 0)
                {
                    loyaltyCardNumber = paymentLine.CardsNumber;
                    loyaltyCardName = paymentLine.CardsName;

                }
            }
            receiptNumber = backs.ReceiptNumberDocumentRefund.ToString();
            pointOfSaleNumber = backs.PointOfSaleNumberDocumentRefund.ToString();
            pointOfSaleName = backs.PointOfSaleNameDocumentRefund;
            // The closing date is formatted as day.month.year with a four-digit year and no time
            // part.
            dateTimeEndReceipt = backs.Datum_ZatvaranjaRacuna.ToString("dd.MM.yyyy");
            sectorName = sector_Name;
            // The lists are handed to the controls only after they are fully built.
            resultsSearch.List = results;
            resultsSearchPays.List = resultsPays;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearchPays = new Albeno.Pos.UI.Controls.Results();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.ButtonKeysArgs = Keys.None;
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(693, 1);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 3;
            this.buttonOk.Size = new System.Drawing.Size(106, 40);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.TabStop = false;
            this.buttonOk.Clicked += new System.EventHandler(this.button1_Clicked);
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(1, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(106, 40);
            this.buttonEnd.TabIndex = 3;
            this.buttonEnd.TabStop = false;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // resultsSearchPays
            // 
            this.resultsSearchPays.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right)));
            this.resultsSearchPays.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
            this.resultsSearchPays.ForeColor = System.Drawing.Color.Black;
            this.resultsSearchPays.Location = new System.Drawing.Point(523, 140);
            this.resultsSearchPays.Name = "resultsSearchPays";
            this.resultsSearchPays.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearchPays.Size = new System.Drawing.Size(274, 308);
            this.resultsSearchPays.TabIndex = 10;
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(3, 140);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(519, 498);
            this.resultsSearch.TabIndex = 9;
            // 
            // BacksDocumentImport
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(181)))), ((int)(((byte)(184)))), ((int)(((byte)(169)))));
            this.ClientSize = new System.Drawing.Size(800, 640);
            this.Controls.Add(this.resultsSearchPays);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.buttonOk);
            this.MinimumSize = new System.Drawing.Size(640, 640);
            this.Name = "BacksDocumentImport";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Arrows move only the item list; the payment list is not reachable by keyboard, and true
        /// is returned for any key.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            this.resultsSearch.OnArrow(keys);
            return true;
        }

        protected override bool OnEnter()
        {
            return this.OnYes();
        }

        protected override bool OnEscape()
        {
            return this.OnNo();
        }

        /// <summary>
        /// Tab does nothing on this form and still returns true.
        /// </summary>
        protected override bool OnTab()
        {
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            // Guards against running form logic while hosted in the designer.
            if (this.DesignMode)
                return;

            this.OnNo();
        }

        protected override bool OnNo()
        {
            this.DialogResult = DialogResult.No;
            this.Close();
            return true;
        }

        /// <summary>
        /// If the user declines in Permit.Show, the form stays open with no DialogResult set; true
        /// is returned either way.
        /// </summary>
        protected override bool OnYes()
        {
            if (Permit.Show(this, Strings.List[981], Strings.List[982]))
            {
                this.DialogResult = DialogResult.Yes;
                this.Close();
            }
            return true;
        }

        private void button1_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            this.OnYes();
        }

        /// <summary>
        /// F11 confirms and F12 cancels, mirroring the two buttons; other keys are ignored but
        /// still return true.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F11:
                    this.OnYes();
                    break;

                case Keys.F12:
                    this.OnNo();
                    break;
            }
            return true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Clearing to GrayLight paints over the BackColor set in InitializeComponent.
            e.Graphics.Clear(Graphics.Colors.GrayLight);

            e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0, this.Width, 42);
            e.Graphics.DrawString(Strings.List[979], Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(2, 1, this.Width - 4, 42), Graphics.Formats.Center); 
                       
            // Splits the width between the two info boxes with 2-pixel gaps, e.g. Width 800 gives
            // 397. The left box then spans x 2 to 399 and the right box x 401 to 796, both running
            // y 44 to 139, just above the lists at y 140.
            int width = (this.Width - 6) / 2;

            e.Graphics.FillRectangle(Graphics.Brushes.OrangeLight, 2, 44, width, 95);
            e.Graphics.DrawString(Strings.List[722], Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(4, 48, width - 4, 20), Graphics.Formats.Center);
            e.Graphics.DrawString(this.receiptNumber, Albeno.Pos.UI.Graphics.Fonts.Bold18, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(4, 76, width - 4, 25), Graphics.Formats.Center);
            e.Graphics.DrawString(this.dateTimeEndReceipt, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.PaleBlack, new RectangleF(4, 110, width - 4, 20), Graphics.Formats.Center);

            e.Graphics.FillRectangle(Graphics.Brushes.OrangeLight, this.Width - width - 2, 44, width - 2, 95);
            e.Graphics.DrawString(Strings.List[131], Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(width + 2, 48, width - 4, 20), Graphics.Formats.Center);
            e.Graphics.DrawString(string.Format("{0} - {1}", this.pointOfSaleNumber, this.pointOfSaleName), Albeno.Pos.UI.Graphics.Fonts.Bold18, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(width + 2, 76, width - 4, 25), Graphics.Formats.Center);
            e.Graphics.DrawString(this.sectorName, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.PaleBlack, new RectangleF(width + 2, 110, width - 4, 20), Graphics.Formats.Center);

            if (!string.IsNullOrEmpty(loyaltyCardNumber))
            {              
               // The card panel starts 2 pixels below the payment list. At the design size that is
               // y 140 + 308 + 2 = 450, with height 498 - 308 - 2 = 188, so it ends level with the
               // bottom of the item list at 638.
               Point loyaltyCardLocation = new Point(
                    this.resultsSearchPays.Location.X,
                    this.resultsSearchPays.Location.Y + this.resultsSearchPays.Height + 2);

                e.Graphics.FillRectangle(Graphics.Brushes.KhakiLight, loyaltyCardLocation.X, loyaltyCardLocation.Y, this.resultsSearchPays.Width, this.resultsSearch.Height - this.resultsSearchPays.Height - 2);

                e.Graphics.DrawString(Strings.List[980], Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(loyaltyCardLocation.X, loyaltyCardLocation.Y + 25, this.resultsSearchPays.Width - 4, 20), Graphics.Formats.Center);
                e.Graphics.DrawString(this.loyaltyCardNumber, Albeno.Pos.UI.Graphics.Fonts.Bold12, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(loyaltyCardLocation.X, loyaltyCardLocation.Y + 60, this.resultsSearchPays.Width - 4, 20), Graphics.Formats.Center);
                e.Graphics.DrawString(this.loyaltyCardName, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(loyaltyCardLocation.X, loyaltyCardLocation.Y + 95, this.resultsSearchPays.Width - 4, 20), Graphics.Formats.Center);

            }
        }
    }
}
