/*
 * Lets the operator validate loyalty-card vouchers by typing or scanning their codes, one at a
 * time, in a modal form. Typed or scanned characters collect in a buffer and are mirrored in the
 * whatSearch control. Enter sends the buffered code to LoyaltyCardHelper.GetSetVoucherInfo with an
 * Active status. On success, the reply replaces the card's point statistics, voucher statistics
 * and voucher list, the code is recorded, and its amount is added to the released list before the
 * form repaints. Once the number of accepted codes reaches vouchersForIssue, the next Enter shows
 * a message and closes the form. Closing through OK or Escape must first pass
 * VoucerValueDialogOnExit.Permit.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.LoyaltyWeb;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UI.Graphics;
    using LoyaltyCardHelperUtil;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    class ValidateCoupons : Albeno.Pos.UI.Forms.Base, Albeno.Pos.Discounts.IModifierAcceptorExtension, Albeno.Pos.Discounts.IShowMessgeUI, Albeno.Pos.Discounts.IShowChoiceUI
    {
        /// <summary>
        /// Holds the characters entered since the last Enter or Delete. It is cleared after every
        /// Enter attempt that had input, on Delete, and when the limit is reached, so each
        /// validation sees exactly one code.
        /// </summary>
        readonly StringBuilder buffer = new StringBuilder();
        /// <summary>
        /// The limit passed to the constructor, which nothing here changes. A value of zero or less
        /// turns off the limit checks in OnEnter and RefreshCoupons, because both require it to be
        /// greater than zero.
        /// </summary>
        int vouchersForIssue;
        /// <summary>
        /// Starts equal to vouchersForIssue and drops by one per successful validation, and OnPaint
        /// draws its current value. For example, with 3 at start it shows 1 after two successes;
        /// with no limit it goes negative.
        /// </summary>
        int vouchersForIssueCounter;
        /// <summary>
        /// Display rows for successful validations, numbered from 1 in acceptance order and bound
        /// to resultsReleased.
        /// </summary>
        private Albeno.Pos.Search.ResultCollection listReleased = new Albeno.Pos.Search.ResultCollection(); //lista lineova izdatih vaučera
        /// <summary>
        /// Card data read by OnPaint and BindDataList. OnEnter replaces its PointsStat, VoucherStat
        /// and Vouchers after each successful validation.
        /// </summary>
        private ILoyaltyCardInfoResponse cardInfoResponce;
        /// <summary>
        /// One entry per accepted code. Its Count compared against vouchersForIssue decides when
        /// the limit is reached.
        /// </summary>
        readonly IList<VouchersOnLine> coupons = new List<VouchersOnLine>();
        Albeno.Pos.Hosts.Host host;


        Albeno.Pos.UI.Controls.Button buttonOk;
        Albeno.Pos.UI.Controls.Header header;
        Albeno.Pos.UI.Controls.What whatSearch;
        Albeno.Pos.UI.Controls.ResultsDisplay resultsReleased;
        Albeno.Pos.UI.Controls.ResultsDisplay resultsSearch;
        LabelAlert labelVouchersReleased;
        LabelAlert statusFrame;
        /// <summary>
        /// Stays Guid.Empty unless the four-argument constructor is used, and is passed through
        /// unchanged to GetSetVoucherInfo.
        /// </summary>
        Guid GUID_receipt = Guid.Empty;
        /// <summary>
        /// BindDataList resets this object on every rebind. Its Permit gates closing through OK and
        /// Escape, but OnYes, OnNo and the limit path close without asking it.
        /// </summary>
        IVoucerValueDialog VoucerValueDialogOnExit = new VoucerValueDialogNull();
        private int lex_vaucheri = 872;
        private int lex_Izdati_vauceri = 873;
        /// <summary>
        /// ReadBuffer feeds reader input into the form only while this is true; it starts true.
        /// </summary>
        bool active = true;
        System.ComponentModel.IContainer components;
        /// <summary>
        /// InitializeComponent must run before statusFrame and labelVouchersReleased are touched,
        /// because they are null until then. cardInfoResponce is stored before BindDataList reads
        /// its Vouchers.
        /// </summary>
        public ValidateCoupons(int vouchersForIssue, ILoyaltyCardInfoResponse cardInfoResponce, Albeno.Pos.Hosts.Host host)
        {
            
            
            this.vouchersForIssue = vouchersForIssue;
            vouchersForIssueCounter = vouchersForIssue;
            InitializeComponent();
            // The text is prepared here but the label starts hidden; RefreshCoupons decides later
            // whether it shows.
            statusFrame.Text = String.Format(Strings.List[788], vouchersForIssueCounter);
            statusFrame.StatusLabele = LabelAlert.Status.Nevidljiva;
            this.cardInfoResponce = cardInfoResponce;
            this.host = host;
            labelVouchersReleased.Text = String.Format("{0}", Strings.List[lex_Izdati_vauceri]);
            BindDataList(this.cardInfoResponce.Vouchers);
        }
        /// <summary>
        /// The chained constructor runs first, so the voucher list is already bound when the
        /// receipt guid is set. The guid only matters for later OnEnter calls.
        /// </summary>
        public ValidateCoupons(int vouchersForIssue, ILoyaltyCardInfoResponse cardInfoResponce, Albeno.Pos.Hosts.Host host,Guid guidReceipt)
            : this(vouchersForIssue, cardInfoResponce, host)
        {
            GUID_receipt = guidReceipt;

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
        /// Builds an 800x600 layout: header and OK button across the top, statusFrame at y 210,
        /// whatSearch and labelVouchersReleased at y 257, and both result lists from y 301. The
        /// band from y 42 to 122 is left for the boxes that OnPaint draws.
        /// </summary>
        void InitializeComponent()
        {
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.whatSearch = new Albeno.Pos.UI.Controls.What();
            this.statusFrame=new LabelAlert();
            this.resultsSearch = new Albeno.Pos.UI.Controls.ResultsDisplay();
            this.resultsReleased = new Albeno.Pos.UI.Controls.ResultsDisplay();
            this.labelVouchersReleased = new LabelAlert();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(700, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 631;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Clicked += new System.EventHandler(buttonOk_Clicked);
            // 
            // header
            // 
            this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.header.Location = new System.Drawing.Point(0, 0);
            this.header.Name = "header";
         
            this.header.Ptr = 774;
            this.header.Size = new System.Drawing.Size(800, 40);
            this.header.TabIndex = 2;
            // 
            // whatSearch
            // 
            this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.whatSearch.Location = new System.Drawing.Point(0, 257);
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(540, 40);
            this.whatSearch.TabIndex = 10;
            // 
            // statusFrame
            // 
            this.statusFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusFrame.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
            this.statusFrame.BojaBackDefault = System.Drawing.SystemColors.Control;
            this.statusFrame.BojaFadeIn = System.Drawing.Color.Black;
            this.statusFrame.BojaFadeOut = System.Drawing.Color.Black;
            this.statusFrame.BojaStatic = System.Drawing.Color.Black;
            this.statusFrame.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.statusFrame.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
            this.statusFrame.Location = new System.Drawing.Point(2, 210);  
            this.statusFrame.Name = "statusFrame";
            this.statusFrame.Size = new System.Drawing.Size(796, 43);
            this.statusFrame.TabIndex = 14;
            this.statusFrame.Text = "...";
            this.statusFrame.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(5, 301);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(535, 293);
            this.resultsSearch.TabIndex = 3;
            // 
            // resultsReleased
            //
            this.resultsReleased.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsReleased.Location = new System.Drawing.Point(546, 301);
            this.resultsReleased.Name = "resultsReleased";
            this.resultsReleased.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsReleased.Size = new System.Drawing.Size(249, 293);
            this.resultsReleased.TabIndex = 15;
            // 
            // labelVouchersReleased
            // 
            this.labelVouchersReleased.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelVouchersReleased.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
            this.labelVouchersReleased.BojaBackDefault = System.Drawing.SystemColors.Control;
            this.labelVouchersReleased.BojaFadeIn = System.Drawing.Color.Black;
            this.labelVouchersReleased.BojaFadeOut = System.Drawing.Color.Black;
            this.labelVouchersReleased.BojaStatic = System.Drawing.Color.Black;
            this.labelVouchersReleased.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelVouchersReleased.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelVouchersReleased.ForeColor = System.Drawing.Color.Gray;
            this.labelVouchersReleased.Location = new System.Drawing.Point(546, 257);
            this.labelVouchersReleased.Name = "labelVouchersReleased";
            this.labelVouchersReleased.Size = new System.Drawing.Size(249, 40);
            this.labelVouchersReleased.TabIndex = 16;
            this.labelVouchersReleased.Text = "Izdati vaučeri";
            this.labelVouchersReleased.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // 
            // ValidateCoupons
            // 
            
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 19);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.labelVouchersReleased);
            this.Controls.Add(this.resultsReleased);
            this.Controls.Add(this.statusFrame);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.header);
            this.Controls.Add(this.whatSearch);
            this.Controls.Add(this.resultsSearch);
            this.Font = new System.Drawing.Font("Tahoma", 11.25F);
            
            this.Name = "ValidateCoupons";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// When Permit refuses, the form stays open and DialogResult is left as it was.
        /// </summary>
        void buttonOk_Clicked(object sender, EventArgs e)
        {
            if (!VoucerValueDialogOnExit.Permit(this))
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Reader events can arrive off the UI thread, so the call is re-sent through Invoke, which
        /// waits for the UI thread to run it. The return stops this thread from handling the same
        /// input a second time. Each character is then replayed through OnDigit, followed by
        /// OnEnter, exactly as if it had been keyed.
        /// </summary>
        public void ReadBuffer(object sender, ReaderEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Reader.ReaderEventHandler(ReadBuffer), new object[2] { sender, e });
                return;
            }

            if (active)
            {
                char ch;
                string code = e.Buffer;
                for (int i = 0; i < code.Length; i++)
                { ch = code[i]; OnDigit(ch); }
                OnEnter();
            }
        }
        /// <summary>
        /// Returning false when Permit refuses keeps the form open.
        /// </summary>
        protected override bool OnEscape()
        {
            if (!VoucerValueDialogOnExit.Permit(this))
                return false;

            DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }

        protected override bool OnArrow(Keys keys)
        {
            return true;
        }
        
        /// <summary>
        /// Rebuilds resultsSearch from the given vouchers as a display-only list, since the control
        /// is disabled. Each element is cast to LoyaltyCardInfoResponceVoucher by the foreach, so
        /// any other implementation throws InvalidCastException. Only the first voucher is wrapped
        /// in VoucerValueDialogBriteRa; an empty list leaves VoucerValueDialogNull in place.
        /// </summary>
        void BindDataList(IList<ILoyaltyCardInfoResponceVoucher> list)
        {
            Albeno.Pos.Search.ResultCollection closeCoupons = new Albeno.Pos.Search.ResultCollection();
            VoucerValueDialogOnExit = new VoucerValueDialogNull();

            int index = 1;
            foreach (LoyaltyCardInfoResponceVoucher voucher in list)
            {
                if (index == 1)
                {
                     VoucerValueDialogOnExit = new VoucerValueDialogBriteRa(voucher);
                    
                }

                // Rows are numbered by position, so the third voucher becomes row 3, showing its
                // Amount with two decimals.
                closeCoupons.Add(new Albeno.Pos.Search.Result(0, index, voucher.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), string.Empty, (object[])null));
                index++;
            }

            resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.VoucherList;
            resultsSearch.List = closeCoupons;
            resultsSearch.Enabled = false;
        }
        /// <summary>
        /// Re-binds the list, then shows statusFrame with message 787 once the limit is met. For
        /// example, with vouchersForIssue 2, the label appears after the second success, when
        /// coupons.Count reaches 2; otherwise it is hidden.
        /// </summary>
        void RefreshCoupons(IList<ILoyaltyCardInfoResponceVoucher> list)
        {
            BindDataList(list);
            if (vouchersForIssue > 0 && coupons.Count >= vouchersForIssue)
            {
                statusFrame.StatusLabele = LabelAlert.Status.Aktivna;
                statusFrame.BojaFadeIn = Colors.White;
                statusFrame.BojaFadeOut =Color.FromArgb(((int)(((byte)(64)))), (((int)(((byte)(64))))), ((int)(((byte)(64)))));
                statusFrame.Text = String.Format(Strings.List[787], vouchersForIssue);
            }

            else
                statusFrame.StatusLabele = LabelAlert.Status.Nevidljiva;
        }
        /// <summary>
        /// Everything is recomputed from cardInfoResponce on each paint, which is why OnEnter calls
        /// Invalidate after replacing the statistics. Three 80-pixel boxes are drawn from y 42:
        /// point statistics, card and customer, and voucher statistics.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
           
           Brush blackBrush=new SolidBrush(Colors.Black);

            Screen screen = Screen.FromControl(this);
            Rectangle primaryScreen = screen.Bounds;


            // X is centred on the screen's width rather than the form's. For example, on a
            // 1024-wide screen with whatSearch 540 wide: (1024 - 540) / 2 - 100 = 142, so the text
            // rectangle starts at x 112 and y 257 - 45 = 212.
            Point Position = new Point((primaryScreen.Width - whatSearch.Width) / 2-100, whatSearch.Location.Y);

            float top = 45;
            e.Graphics.DrawString(String.Format(Strings.List[788],vouchersForIssueCounter.ToString("N0",Albeno.Pos.Formats.Digits.LocalFull)), Albeno.Pos.UI.Graphics.Fonts.Bold12, blackBrush,  new RectangleF(Position.X-30, Position.Y - top, Bounds.Width, 45), UI.Graphics.Formats.CenterEllipsisWrap);
            
            top = 42;
            int width = (Width - 6) / 2;
            
            //CLIENT INFO
            string client_id = cardInfoResponce.CardNumber;
            string client_name = cardInfoResponce.Customer.Name;
            string client_phone = cardInfoResponce.Customer.PhoneNumber;

            //UNIESEN
            string client_point_unsed = Strings.List[802];
            string client_point_unsed_value = cardInfoResponce.PointsStat.PointsBeforeCurrentTransaction.ToString("N0", Albeno.Pos.Formats.Digits.Local);

            //ISKORISCENO
            string client_point_used = Strings.List[804];
            string client_point_used_value = cardInfoResponce.PointsStat.UsedPoints.ToString("N0", Albeno.Pos.Formats.Digits.Local);

            //UKUPNO
            string client_point_total = Strings.List[805];
            string client_point_total_value = cardInfoResponce.PointsStat.TotalPoints.ToString("N0", Albeno.Pos.Formats.Digits.Local);

            //DOSTUPNI VAUCERI
            string vaucher_available = cardInfoResponce.VoucherStat.AvailableForIssue.ToString("N0", Albeno.Pos.Formats.Digits.Local);
            string vaucher_issued = cardInfoResponce.VoucherStat.Issued.ToString("N0", Albeno.Pos.Formats.Digits.Local);
            string vaucher_used = cardInfoResponce.VoucherStat.Used.ToString("N0", Albeno.Pos.Formats.Digits.Local);


            // STATISTIKA UNIESENIH BODOVA 1.LINIJA
            width = (this.Width - 6) / 3;
            
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Khaki, 2, top, width, 80);

            // fontLeft is the label's measured width plus a gap, so each bold value is drawn just
            // right of its label on the same row, at 2 + fontLeft + 2.
            float fontLeft=GetWidthMeasurestring(client_point_unsed + " ",Albeno.Pos.UI.Graphics.Fonts.Regular8);
            e.Graphics.DrawString(client_point_unsed + " ", Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(2 + 2, 45, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(client_point_unsed_value, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF( 2+fontLeft+2, 45, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);

            fontLeft = GetWidthMeasurestring(client_point_used + " ", Albeno.Pos.UI.Graphics.Fonts.Regular8);
            e.Graphics.DrawString(client_point_used + " ", Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(2 + 2, 70, width - 4, 20),  UI.Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(client_point_used_value, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF( 2+fontLeft+2, 70, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);

            fontLeft = GetWidthMeasurestring(client_point_total + " ", Albeno.Pos.UI.Graphics.Fonts.Regular8);
            e.Graphics.DrawString(client_point_total + " ", Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(2 + 2, 95, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(client_point_total_value, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF( 2+fontLeft+2, 95, width - 4, 20),  UI.Graphics.Formats.LeftEllipsisWrap);

            
            //KUPAC INFO 2.LINIJA
            int x = width + 5;
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.OrangeLight, x, top, width, 80);

            e.Graphics.DrawString(Strings.List[807] , Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x + 2, 25, width - 4, 50), UI.Graphics.Formats.Center);
            e.Graphics.DrawString(client_id, Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x + 2, 53, width - 4, 50), UI.Graphics.Formats.Center);
            
            
            string line = client_name;

          
            // A null phone number throws on Length. The empty catch then skips the name line
            // entirely instead of failing the whole paint.
            try
            {
                if (client_phone.Length != 0)
                    line = line + "  " + "[" + client_phone + "]";
                e.Graphics.DrawString(line, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x + 2, 72, width - 4, 72), UI.Graphics.Formats.Center);

            }
            catch
            {
               
            }

            //PREOSTALO VAUCERI 3.LINIJA
            
            int x2 = x+width+2;
            // Narrows the third box so it ends inside the form: 535 + 262 = 797 on an 800-wide
            // form.
            width -= 2; 
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, x2, top, width, 80);

            // Each label is measured with exactly the string that is drawn, trailing spaces
            // included, so the value offset follows the padding chosen for that row.
            fontLeft = GetWidthMeasurestring(Strings.List[812] + "  ["+Strings.List[lex_vaucheri].ToLower()+"] ", Albeno.Pos.UI.Graphics.Fonts.Regular8);
            e.Graphics.DrawString(Strings.List[812] + "  [" + Strings.List[lex_vaucheri].ToLower() + "] ", Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x2 + 2, 45, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(vaucher_available, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x2 + fontLeft+2,45, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);

            fontLeft = GetWidthMeasurestring(Strings.List[813] + "  ["+Strings.List[lex_vaucheri].ToLower()+"]   ", Albeno.Pos.UI.Graphics.Fonts.Regular8);
            e.Graphics.DrawString(Strings.List[813] + "  [" + Strings.List[lex_vaucheri].ToLower() + "]   ", Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x2 + 2, 70, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(vaucher_issued, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x2+fontLeft+2,70, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);

            fontLeft = GetWidthMeasurestring(Strings.List[814] + "  [" + Strings.List[lex_vaucheri].ToLower() + "]    ", Albeno.Pos.UI.Graphics.Fonts.Regular8);
            e.Graphics.DrawString(Strings.List[814] + "  [" + Strings.List[lex_vaucheri].ToLower() + "]    ", Albeno.Pos.UI.Graphics.Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x2 + 2, 95, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(vaucher_used, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new RectangleF(x2+fontLeft+2, 95, width - 4, 20), UI.Graphics.Formats.LeftEllipsisWrap);

            
        }
        /// <summary>
        /// Measures with TextRenderer and adds 5 pixels of spacing. For example, a 60-pixel label
        /// yields 65.
        /// </summary>
        float GetWidthMeasurestring(string text,Font font)
        {                        
            return TextRenderer.MeasureText(text, font).Width + 5;            
        }
        /// <summary>
        /// Clears the whole buffer, not just the last character, and clears whatSearch to match. It
        /// returns true even when there was nothing to delete.
        /// </summary>
        protected override bool OnDelete()
        {
            if (buffer.Length > 0)
            {
                buffer.Clear();
                whatSearch.OnDelete();
            }

            return true;
        }
        /// <summary>
        /// When the limit is already met, input is discarded and the form closes without consulting
        /// VoucerValueDialogOnExit. An empty buffer makes Enter a no-op.
        /// </summary>
        protected override bool OnEnter()
        {
            if (vouchersForIssue > 0 && coupons.Count >= vouchersForIssue)
            {
                buffer.Clear();
                whatSearch.OnDelete();
                Message.Show(this, Strings.List[2], String.Empty, String.Format(Strings.List[787], vouchersForIssue));
                Close();

                return false;
            }

            if (buffer.Length > 0)
            {
                try
                {                    
                    // Validates the buffered code against the card, using the sector, POS number,
                    // user and receipt guid taken from host and this form.
                    VoucherStatusInfo vocoherStatusInfo = LoyaltyCardHelper.GetSetVoucherInfo(buffer.ToString(), VoucherStatusType.Active, cardInfoResponce.CardNumber, (int)host.User.Point.Sector.Ptr, host.PosNumber, host.User.Ptr,GUID_receipt, false);
                    // On rejection, the code and the server's error go into statusFrame and the
                    // input is cleared. Nothing is recorded and the counter is unchanged.
                    if (!vocoherStatusInfo.IsOK)
                    {
                        statusFrame.Text = string.Format("{0}: {1}", buffer, vocoherStatusInfo.ErrorMessage);
                        statusFrame.BojaFadeIn = Colors.GreenLight;
                        statusFrame.BojaFadeOut = Colors.White;                        
                        statusFrame.StatusLabele = LabelAlert.Status.Aktivna;
                        
                        buffer.Clear();
                        whatSearch.OnDelete();

                        return false;
                    }

                    // The server's statistics are copied into the card response types so the next
                    // paint shows them.
                    var points=new LoyaltyCardInfoResponcePointStatistics(){PointsBeforeCurrentTransaction = vocoherStatusInfo.Points.PointsBeforeCurrentTransaction,
                    PointsFromCurrentTransaction = vocoherStatusInfo.Points.PointsFromCurrentTransaction,
                    TotalPoints = vocoherStatusInfo.Points.TotalPoints,
                    UsedPoints = vocoherStatusInfo.Points.UsedPoints,
                    PointsFromCurrentTransactionPayments = vocoherStatusInfo.Points.PointsFromCurrentTransactionPayments};

                    var voucherStat =new LoyaltyCardInfoResponceVoucherStatistics(){ AvailableForIssue = vocoherStatusInfo.VoucherStat.AvailableForIssue,
                    Issued = vocoherStatusInfo.VoucherStat.Issued,
                    Total = vocoherStatusInfo.VoucherStat.Total,
                    Used = vocoherStatusInfo.VoucherStat.Used};

                    cardInfoResponce.PointsStat = points;
                    cardInfoResponce.VoucherStat = voucherStat;

                    

                    // Rebuilds the card's voucher list from the reply, converting each status
                    // through CardInfoVoucherStatusType2VoucherStatusType.
                    IList<ILoyaltyCardInfoResponceVoucher> closeCoupons = new List<ILoyaltyCardInfoResponceVoucher>();
                    foreach (Voucher listCloseCoupons in vocoherStatusInfo.Vouchers)
                    {
                        ILoyaltyCardInfoResponceVoucher liveVoucher = new LoyaltyCardInfoResponceVoucher();
                        liveVoucher.AllowRepeat = listCloseCoupons.AllowRepeat;
                        liveVoucher.Amount = listCloseCoupons.Amount;
                        liveVoucher.ID = listCloseCoupons.ID;
                        liveVoucher.LengthCouponControl = listCloseCoupons.LengthCouponControl;
                        liveVoucher.MinValueOnReceipt = listCloseCoupons.MinValueOnReceipt;
                        liveVoucher.ValidFrom = listCloseCoupons.ValidFrom;
                        liveVoucher.ValidThru = listCloseCoupons.ValidThru;
                        liveVoucher.VoucherStatus = CardInfoVoucherStatusType2VoucherStatusType(listCloseCoupons.VoucherStatus);
                        closeCoupons.Add(liveVoucher);
                    }


                    cardInfoResponce.Vouchers = closeCoupons;
                    // The coupon must be added before RefreshCoupons, which compares coupons.Count
                    // to the limit to decide whether statusFrame shows.
                    vouchersForIssueCounter--;
                    coupons.Add(new VouchersOnLine(vocoherStatusInfo, buffer.ToString()));
                    RefreshCoupons(cardInfoResponce.Vouchers);

                    // count is the row number of the new entry. For example, with two earlier
                    // releases, count is 3, the label reads "<text> [3]", and Select(2) highlights
                    // the new row, because selection is zero-based.
                    int count = listReleased.Count;
                    count++;
                     
                    // Only the first release recolours the label; later ones keep the same
                    // colours.
                    if (count == 1)
                    {
                        labelVouchersReleased.BackColor = Colors.Orange;
                        labelVouchersReleased.ForeColor = Colors.Black;
                    }
                    labelVouchersReleased.Text = String.Format("{1} [{0}]", count, Strings.List[lex_Izdati_vauceri]);
                    decimal amount = vocoherStatusInfo.Amount;
                    listReleased.Add(new Albeno.Pos.Search.Result(0, count, amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                    resultsReleased.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.VoucherListReleased;
                    resultsReleased.List = listReleased;
                    resultsReleased.Select(count-1);
                    Invalidate();
                }
                catch(SilentAcceptorException)
                {}
                catch(AcceptorException exc)
                {
                    Message.Show(this, Strings.List[0], Strings.List[439], new Errors(exc.ErrorPtr).Message);
                }

                buffer.Clear();
                whatSearch.OnDelete();
            }

            return true;
        }



        /// <summary>
        /// Maps the helper's status onto the card-info status by name. Any value not listed becomes
        /// None.
        /// </summary>
        private LoyaltyCardInfoVoucherStatusType CardInfoVoucherStatusType2VoucherStatusType(VoucherStatusType type)
        {
            if (type == VoucherStatusType.Inactive)
                return LoyaltyCardInfoVoucherStatusType.Inactive;
            if (type == VoucherStatusType.Active)
                return LoyaltyCardInfoVoucherStatusType.Active;
            if (type == VoucherStatusType.Used)
                return LoyaltyCardInfoVoucherStatusType.Used;
            if (type == VoucherStatusType.Cancelled)
                return LoyaltyCardInfoVoucherStatusType.Cancelled;
            if (type == VoucherStatusType.Notexists)
                return LoyaltyCardInfoVoucherStatusType.Notexists;


            return LoyaltyCardInfoVoucherStatusType.None;
        }

        protected override bool OnOperator(Keys keys)
        {
            return true;
        }

        /// <summary>
        /// Appends any character, not only digits, because ReadBuffer routes scanned characters
        /// through here.
        /// </summary>
        protected override bool OnDigit(char digit)
        {
            buffer.Append(digit);
            whatSearch.OnDigit(digit);
            return true;
        }

        /// <summary>
        /// Closes with OK directly, unlike buttonOk_Clicked, which asks Permit first.
        /// </summary>
        protected override bool OnYes()
        {
            DialogResult = DialogResult.OK;
            Close();

            return true;
        }

        protected override bool OnNo()
        {
            DialogResult = DialogResult.Cancel;
            Close();

            return true;
        }

        /// <summary>
        /// Adds nothing for any identifier or record list.
        /// </summary>
        public string Extend(string identifier, bool explicitChoice, IList<ReceiptRecord> records)
        {
            return string.Empty;
        }

        /// <summary>
        /// Shows the question modally over this form and returns the operator's answer.
        /// </summary>
        public bool AskForChoice(string message, string footer)
        {
            return Permit.Show(this, message, footer);
        }

        public void ShowMessage(string header, string message, string footer)
        {
            Message.Show(this, header, message, footer);
        }

        /// <summary>
        /// Pairs the validation reply with the code that produced it, one instance per accepted
        /// code.
        /// </summary>
        internal class VouchersOnLine
        {
            internal VouchersOnLine(LoyaltyCardHelperUtil.VoucherStatusInfo voucherStatusInfo, string idVoucher)
            {
                VoucherStatusInfo = voucherStatusInfo;
                IdVoucher = idVoucher;
            }
            public LoyaltyCardHelperUtil.VoucherStatusInfo VoucherStatusInfo{ get; set; }
            public string IdVoucher { get; set; }
        }
    }
}
