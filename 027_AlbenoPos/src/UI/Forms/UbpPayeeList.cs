/*
 * A form that lists payees and accepts a scanned payment-slip bar code for the selected payee.
 * Each selection change, arrow key, tab or rejected scan resets the builder for the selected type
 * and empties the input buffer. Typed keys append characters to the buffer, while a QR reader
 * event replaces it. Enter feeds the buffer to the builder and closes the form only when the
 * amount is positive and the bar code length fits the type. The caller then reads the builder
 * through UbpPayee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.SCO;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    
    /// <summary>
    /// Lista primalaca uplate
    /// </summary>
    internal class UbpPayeeList : Base
    {
        private UbpPayee ubpPayee;
        private System.Collections.Generic.List<UbpPayee> ubpPayees;
        /// <summary>
        /// The builder for the selected payee's type; it is rebuilt by Clearence and is also the
        /// form's result through UbpPayee.
        /// </summary>
        private IPayeePaymentSlipBuilder parseCode;
        private System.Windows.Forms.Panel panelPaids;
        private Albeno.Pos.UI.Controls.Results resultsSearch;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelItemInfo;  
        private System.ComponentModel.Container components;
        /// <summary>
        /// Set only when a reader is passed in; OnClose unsubscribes from it when it is set.
        /// </summary>
        private ReaderQR serialPortConfiguration;
        private Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper;
        

        /// <summary>
        /// Resets the scan state: it builds a new builder for the current selection and drops any
        /// input gathered so far.
        /// </summary>
        private void Clearence() {
            parseCode = PayeePaymentSlipBuilderFactory.Create(GetPayeeBarCodeType(),ubpPayerHelper);
            buffer = string.Empty;
        }

        /// <summary>
        /// Maps the Ptr of the selected result to a bar code type, with 1 for EPS through 6 for
        /// POSTA_NET; other values give NONE.
        /// </summary>
        private PayeePaymentSlipBarCodeType GetPayeeBarCodeType() {
            try {
                switch (results[resultsSearch.Current].Ptr){ 
                    case 1:
                        return  PayeePaymentSlipBarCodeType.EPS;
                    case 2:
                        return  PayeePaymentSlipBarCodeType.INFOSTAN ;
                    case 3:
                        return PayeePaymentSlipBarCodeType.TELENOR;
                    case 4:
                        return PayeePaymentSlipBarCodeType.JKP_INFORMATIKA;
                    case 5:
                        return PayeePaymentSlipBarCodeType.ORION_TELEKOM ;
                    case 6:
                        return PayeePaymentSlipBarCodeType.POSTA_NET ;
                    default :
                        return PayeePaymentSlipBarCodeType.NONE;
                }
            }
            catch {
                return PayeePaymentSlipBarCodeType.NONE;
            }
        }

        /// <summary>
        /// Collects scanned input until Enter or a reader event hands it to the builder.
        /// </summary>
        private string buffer = string.Empty;
        private Albeno.Pos.Search.ResultCollection results = new Albeno.Pos.Search.ResultCollection() ;

        public UbpPayeeList()
        {
            InitializeComponent();

            // The end button is shown only on touch setups.
            if (!Base.Touch)
            {
                buttonEnd.Visible = false;
            }
        }

        public UbpPayeeList( System.Collections.Generic.List<UbpPayee> ubppayees, string header, string itemInfo, Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper): this() {
            labelItemInfo.Text = itemInfo;
            labelHeader.Text = header ;
            ubpPayees = ubppayees ;
            this.ubpPayerHelper = ubpPayerHelper;
            // One search result is added per payee, in list order, with its Id and Name.
            foreach (UbpPayee ubpPayee in ubpPayees) {
                results.Add(new Result(ubpPayee.Id,ubpPayee.Id,ubpPayee.Name,string.Empty,new object[1]));
            }

            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
            resultsSearch.List = results;

            // The handler is attached after List is set.
            resultsSearch.CurrentChanged += new EventHandler(resultsSearch_CurrentChanged);

            // Creates the first builder to match the initial selection.
            Clearence();
        }

        public UbpPayeeList(List<UbpPayee> ubppayees, string header, string itemInfo, Albeno.Pos.Devices.ReaderQR serialPortConfiguration,Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper)
            : this(ubppayees,header,itemInfo,ubpPayerHelper) {

            // A null reader is allowed; the form then takes input from the keyboard only.
            if ( serialPortConfiguration != null ) {
                this.serialPortConfiguration = serialPortConfiguration ;
                this.serialPortConfiguration.ReadBuffer += new ReaderQR.ReaderEventHandler( Reader_UP1 );
            }
        }

        private void Reader_UP1( object sender, ReaderEventArgs e ) {

            // Reader events are marshalled to the UI thread with Invoke before the form's state
            // and controls are touched.
            if ( this.InvokeRequired ) {
                this.Invoke( new ReaderQR.ReaderEventHandler( Reader_UP1 ), new Object[] { sender, e } );
                return;
            }
            // A reader read replaces the buffer rather than adding to it, and a trailing carriage
            // return is removed before the code is checked.
            buffer = e.Buffer.TrimEnd(new char[] {'\r'} ) ;
            OnEnter();
        }

        private void resultsSearch_CurrentChanged( object sender, EventArgs e ) {
            if ( this.DesignMode ) {
                return;
            }

            Clearence();
        }

        protected override void OnKeyPress( System.Windows.Forms.KeyPressEventArgs e ) {

            char c = e.KeyChar;

            // Each key char is round-tripped through UTF-8 and appended, so a keyboard-wedge
            // scanner builds the code one character at a time.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(new char[] { c });
            string tekst = System.Text.Encoding.GetEncoding("UTF-8").GetString(bytes);

            buffer += tekst;
        }

        private void InitializeComponent() {
            this.panelPaids = new System.Windows.Forms.Panel();
            this.labelItemInfo = new System.Windows.Forms.Label();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.labelHeader = new System.Windows.Forms.Label();
            this.panelPaids.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPaids
            // 
            this.panelPaids.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPaids.Controls.Add(this.labelItemInfo);
            this.panelPaids.Controls.Add(this.resultsSearch);
            this.panelPaids.Controls.Add(this.buttonEnd);
            this.panelPaids.Controls.Add(this.labelHeader);
            this.panelPaids.Location = new System.Drawing.Point(2, 1);
            this.panelPaids.Name = "panelPaids";
            this.panelPaids.Size = new System.Drawing.Size(796, 637);
            this.panelPaids.TabIndex = 1;
            // 
            // labelItemInfo
            // 
            this.labelItemInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelItemInfo.BackColor = System.Drawing.Color.LightGray;
            this.labelItemInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelItemInfo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelItemInfo.ForeColor = System.Drawing.Color.Maroon;
            this.labelItemInfo.Location = new System.Drawing.Point(0, 41);
            this.labelItemInfo.Name = "labelItemInfo";
            this.labelItemInfo.Size = new System.Drawing.Size(795, 39);
            this.labelItemInfo.TabIndex = 14;
            this.labelItemInfo.Text = "...";
            this.labelItemInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(0, 81);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(796, 555);
            this.resultsSearch.TabIndex = 4;
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(681, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(114, 39);
            this.buttonEnd.TabIndex = 3;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // labelHeader
            // 
            this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHeader.BackColor = System.Drawing.Color.FromArgb(75, 60, 60);
            this.labelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelHeader.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelHeader.ForeColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.labelHeader.Location = new System.Drawing.Point(0, 1);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(795, 39);
            this.labelHeader.TabIndex = 5;
            this.labelHeader.Text = "...";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UbpPayeeList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.FromArgb(39, 39, 39);
            this.ClientSize = new System.Drawing.Size(800, 640);
            this.Controls.Add(this.panelPaids);
            this.MinimumSize = new System.Drawing.Size(640, 640);
            this.Name = "UbpPayeeList";
            this.panelPaids.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void buttonEnd_Clicked( object sender, EventArgs e ) {
            if ( this.DesignMode ) {
                return;
            }
            OnClose();
        }

        /// <summary>
        /// Unsubscribes from the reader before closing so later reads do not reach the closed form;
        /// removal works with a new delegate because delegates with the same target and method are
        /// equal.
        /// </summary>
        private void OnClose() {
            if ( serialPortConfiguration != null ) {
                serialPortConfiguration.ReadBuffer -= new ReaderQR.ReaderEventHandler( Reader_UP1 );
            }
            Close();
        }

        protected override void Dispose( bool disposing ) {
            if ( disposing && components != null ) {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        protected override bool OnArrow( Keys keys ) {
            // After moving the selection, the builder is reset for the newly selected type.
            resultsSearch.OnArrow( keys );
            Clearence();

            return true;
        }

        protected override bool OnEnter() {

            // ovom metodom se testira da li su naplata i proizvod dobro identifikovani
            if (parseCode != null) {
                // The buffer is appended to the builder, and the builder's own BarCode is then
                // built.
                parseCode.AppendString(buffer);
                parseCode.Build(parseCode.BarCode);
            }

            if (parseCode != null && parseCode.IznosOriginal > 0.0M ) {
                // The scan is accepted only when the trimmed bar code has exactly the length for
                // the selected type. For example, an EPS scan of 41 characters with an amount
                // above zero closes the form, while 40 characters shows the alert.
                if (parseCode.BarCode.TrimEnd(new char[] { '\r' }).Length == PayeePaymentSlipBuilderFactory.RelevantBarcodeLength(GetPayeeBarCodeType())) {
                    OnEscape();
                }
                else {
                    MessageAlert.Show(this, "Struktura skeniranog bar koda ne odgovara modelu primaoca uplate");
                    Clearence();
                }
            }
            else {
                MessageAlert.Show(this, "Struktura skeniranog bar koda ne odgovara modelu primaoca uplate");
                Clearence();
            }

            return true;
        }

        /// <summary>
        /// Escape closes the form without checking the scan, leaving UbpPayee holding the current
        /// builder.
        /// </summary>
        protected override bool OnEscape() {
            OnClose();
            return true;
        }

        protected override bool OnTab() {
            Clearence();
            return true;
        }

        /// <summary>
        /// Returns the builder, which OnEnter has filled and checked only when the form closed
        /// through an accepted scan.
        /// </summary>
        [Browsable(false)]
        public IPayeePaymentSlipBuilder UbpPayee {
            get {
                return parseCode;
            }
        }

    }
}
