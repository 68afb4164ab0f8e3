/*
 * A form that lists the restricted items not yet voided and lets the operator void them. Items can
 * be voided one at a time, all at once, or by typing or scanning a barcode. The constructor stores
 * the items, the host and the barcode quantity mode, builds the controls and fills the list. Only
 * then does it set initialized, so the list's auto-close applies only after construction. Digits
 * from the keyboard or a reader collect in a buffer through OnDigit. OnEnter matches the buffer
 * against the items, voids at most one, refreshes the list and clears the buffer. The form closes
 * itself once no unvoided item remains.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    using Devices;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Hosts;
    using static Albeno.Pos.Search;
    using Albeno.Pos.SCO;

    internal class RestrictedItemsList : Base
    {
        /// <summary>
        /// Collects digits until OnEnter consumes and clears them.
        /// </summary>
        private readonly StringBuilder buffer;
        /// <summary>
        /// Gates whether ReadBuffer replays reader input as digits; it starts true and nothing in
        /// this class changes it.
        /// </summary>
        private bool active = true;

        /// <summary>
        /// Stays false while the constructor's first refresh runs, so an empty collection does not
        /// close the form mid-construction.
        /// </summary>
        private bool initialized;
        private RestrictedItemsCollection restricted;

        #region Contructor

        public RestrictedItemsList(RestrictedItemsCollection coupons, Host _host, QuantityWeightBarcodeType _quantityWeightBarcodeType)
        {
            quantityWeightBarcodeType = _quantityWeightBarcodeType;
            host = _host;
            restricted = coupons;
            buffer = new StringBuilder();
            InitializeComponent();
            // These run after InitializeComponent on purpose: they overwrite the Ptr values
            // assigned there.
            header.Ptr = 666; // Listic za ponistavanje uvjetovanih artikala
            buttonOk.Ptr = 670; // Ponisti sve
            buttonDelete.Ptr = 671; // Ponisti jedan 
            // Replaces the RegularPreview model set by InitializeComponent.
            resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.BillPreview;
            RefreshRestrictedItems();
            initialized = true;
            // Fonts and colours set here override the designer values in InitializeComponent.
            this.lbFooter.Font = Albeno.Pos.UI.Graphics.Fonts.Bold14;
            this.lbFooterCount.Font = Albeno.Pos.UI.Graphics.Fonts.Bold14;
            this.lbFooter.Text = Strings.List[672] + ":";
            this.lbFooter.ForeColor = Albeno.Pos.UI.Graphics.Colors.Black;
            this.lbFooter.BackColor = Albeno.Pos.UI.Graphics.Colors.White;
            this.lbFooterCount.BackColor = Albeno.Pos.UI.Graphics.Colors.Orange;
            this.lbFooterCount.ForeColor = Albeno.Pos.UI.Graphics.Colors.Black;
            this.lbFooterCount.Visible = true;
            this.lbFooter.Visible = true;
        }

        #endregion

        #region Override/Virtual Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Lays out an 800x600 client area. The header and both buttons sit in the top 40 pixels,
        /// the input line sits at 40, the results panel starts at 79 and the footer starts at 558.
        /// Both button Clicked events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonDelete = new Albeno.Pos.UI.Controls.Button();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.whatSearch = new Albeno.Pos.UI.Controls.What();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.lbFooterCount = new System.Windows.Forms.Label();
            this.lbFooter = new System.Windows.Forms.Label();
            this.panelPaids = new System.Windows.Forms.Panel();
            this.panelFooter = new System.Windows.Forms.Panel();
            this.panelPaids.SuspendLayout();
            this.panelFooter.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(669, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 39;
            this.buttonOk.Size = new System.Drawing.Size(131, 40);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Clicked += new System.EventHandler(buttonOk_Clicked);
            // 
            // buttonDelete
            // 
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonDelete.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonDelete.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonDelete.Location = new System.Drawing.Point(0, 0);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonDelete.Ptr = 443;
            this.buttonDelete.Size = new System.Drawing.Size(154, 40);
            this.buttonDelete.TabIndex = 1;
            this.buttonDelete.Clicked += new System.EventHandler(this.buttonDelete_Clicked);
            // 
            // header
            // 
            this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.header.Location = new System.Drawing.Point(0, 0);
            this.header.Name = "header";
            this.header.Ptr = 417;
            this.header.Size = new System.Drawing.Size(800, 40);
            this.header.TabIndex = 2;
            // 
            // whatSearch
            // 
            this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.whatSearch.Location = new System.Drawing.Point(0, 40);
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(800, 40);
            this.whatSearch.TabIndex = 10;
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(1, 0);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(800, 479);
            this.resultsSearch.TabIndex = 3;
            // 
            // lbFooterCount
            // 
            this.lbFooterCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbFooterCount.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.lbFooterCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbFooterCount.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold);
            this.lbFooterCount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.lbFooterCount.Location = new System.Drawing.Point(517, 0);
            this.lbFooterCount.Name = "lbFooterCount";
            this.lbFooterCount.Size = new System.Drawing.Size(284, 42);
            this.lbFooterCount.TabIndex = 13;
            this.lbFooterCount.Text = "...";
            this.lbFooterCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbFooter
            // 
            this.lbFooter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbFooter.BackColor = System.Drawing.Color.White;
            this.lbFooter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbFooter.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold);
            this.lbFooter.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.lbFooter.Location = new System.Drawing.Point(0, 0);
            this.lbFooter.Name = "lbFooter";
            this.lbFooter.Size = new System.Drawing.Size(517, 42);
            this.lbFooter.TabIndex = 12;
            this.lbFooter.Text = "...";
            this.lbFooter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelPaids
            // 
            this.panelPaids.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPaids.BackColor = System.Drawing.SystemColors.Control;
            this.panelPaids.Controls.Add(this.resultsSearch);
            this.panelPaids.Location = new System.Drawing.Point(-1, 79);
            this.panelPaids.Name = "panelPaids";
            this.panelPaids.Size = new System.Drawing.Size(802, 480);
            this.panelPaids.TabIndex = 14;
            // 
            // panelFooter
            // 
            this.panelFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelFooter.Controls.Add(this.lbFooter);
            this.panelFooter.Controls.Add(this.lbFooterCount);
            this.panelFooter.Location = new System.Drawing.Point(-1, 558);
            this.panelFooter.Name = "panelFooter";
            this.panelFooter.Size = new System.Drawing.Size(802, 42);
            this.panelFooter.TabIndex = 15;
            // 
            // RestrictedItemsList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.panelFooter);
            this.Controls.Add(this.panelPaids);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.header);
            this.Controls.Add(this.whatSearch);
            this.Name = "RestrictedItemsList";
            this.panelPaids.ResumeLayout(false);
            this.panelFooter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region Event Handlers

        #region BUTTON DELETE – BRISANJE ODABRANE STAVKE

        private void buttonDelete_Clicked(object sender, EventArgs e)
        {
            // Current is -1 when no row is selected; in that case only the refresh below runs.
            int current = resultsSearch.Current;

            if (current != -1)
            {
                // Tag 0 holds the barcode written by RefreshRestrictedItems. Only the first
                // unvoided item with that barcode is voided, so duplicate items go one per press.
                string barCode = resultsSearch.List[current].Tags[0].ToString();
                for (int i = 0; i < restricted.Count; i++)
                {
                    if (!restricted[i].Voided && restricted[i].BarCode == barCode)
                    {
                        restricted[i].Voided = true;

                        /// Osvjezi listu
                        RefreshRestrictedItems();
                        break;
                    }
                }
            }

            /// Osvjezi listu
            RefreshRestrictedItems();
        }

        #endregion

        #region BUTTON OK – Ponisti sve

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            // Set before voiding, so the dialog ends with OK, even though the refresh below also
            // closes the form once the list is empty.
            DialogResult = DialogResult.OK;
            try
            {
                for (int i = 0; i < restricted.Count; i++)
                {
                    if (!restricted[i].Voided)
                    {
                        restricted[i].Voided = true;
                    }
                }

                RefreshRestrictedItems();
            }
            catch (Discounts.SilentAcceptorException)
            {
            }
            catch (Discounts.AcceptorException ea)
            {
                // The silent variant is swallowed. The other variant shows the error text looked
                // up from its ErrorPtr.
                Message.Show(this, Strings.List[0], Strings.List[439], new Errors(ea.ErrorPtr).Message);
            }
        }

        #endregion

        #endregion

        #region Public Methods

        public void ReadBuffer(object sender, ReaderEventArgs e)
        {
            // Calls from another thread are re-run on the form's thread through Invoke; the return
            // keeps the body from running twice.
            if (InvokeRequired)
            {
                Invoke(new Devices.Reader.ReaderEventHandler(ReadBuffer), new object[] { sender, e });
                return;
            }

            if (active)
            {
                string ean = e.Buffer;

                // Reader input follows the same path as typed input: each character goes through
                // OnDigit, then OnEnter runs.
                for (int i = 0; i < ean.Length; i++)
                {
                    char digit = ean[i];
                    OnDigit(digit);
                }

                OnEnter();
            }

            // Raised whether or not active allowed the input to be processed.
            OnReaderReceived(e);
        }

        #endregion

        #region Private Methods

        #region Public Events

        private event Devices.Reader.ReaderEventHandler ReaderReceived;

        private void OnReaderReceived(ReaderEventArgs e)
        {
            if (ReaderReceived != null)
            {
                ReaderReceived(this, e);
            }
        }

        #endregion

        #region Key Handlers

        #region Escape

        protected override bool OnEscape()
        {
            // Closing is refused while any unvoided item is listed; false tells the caller the key
            // was not handled.
            if (resultsSearch.List.Count > 0)
            {
                Message.Show(this, Strings.List[2], string.Empty, Strings.List[669]);
                return false;
            }

            DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }

        #endregion

        #region Arrows

        /// <summary>
        /// Strelice
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            // Arrow keys only move the selection in the results list.
            resultsSearch.OnArrow(keys);
            return true;
        }

        #endregion

        #region Delete

        protected override bool OnDelete()
        {
            // Reports the key as handled without acting; the D operator key routes here too.
            return true;
        }

        #endregion

        #region Enter

        protected override bool OnEnter()
        {
            // Enter with an empty buffer does nothing.
            if (buffer.Length > 0)
            {
                try
                {
                    // The buffer is re-parsed for each unvoided item in turn, and the loop stops
                    // after the first item it voids.
                    for (int i = 0; i < restricted.Count; i++)
                    {
                        if (!restricted[i].Voided)
                        {
                            string _ean = buffer.ToString();
                            string ean = _ean;
                            decimal qty = 0;
                            bool scale = false;

                            // For the Regular scale pattern, characters 2–6 give the item code and
                            // 7–11 a number. Example: "2112345012509" gives code "12345" and 1250.
                            // Parsing to int drops leading zeros, so the item's BarCode must be
                            // stored without them to match.
                            if (System.Text.RegularExpressions.Regex.IsMatch(_ean, host.Scales.Regular))
                            {
                                int _barcode = int.Parse(_ean.Substring(2, 5));
                                int weight = int.Parse(_ean.Substring(7, 5));
                                ean = _barcode.ToString();
                                qty = weight;
                                scale = true;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(_ean, host.Scales.RegularSpecial))
                            {
                                // For RegularSpecial, the first 7 characters give the item code;
                                // characters 7–11 give the number as before.
                                int _barcode = int.Parse(_ean.Substring(0, 7));
                                int weight = int.Parse(_ean.Substring(7, 5));
                                ean = _barcode.ToString();
                                qty = weight;
                                scale = true;
                            }

                            // The scale number is converted only when the code matches this item
                            // and flag 2 is set; otherwise it stays as parsed.
                            if (scale && restricted[i].BarCode == ean)
                            {
                                if ((restricted[i].Flags & 2L) == 2L)
                                {
                                    if ((restricted[i].Flags & 4L) == 4L)
                                    {
                                        // With flag 4 the number is read in thousandths: 1250
                                        // becomes 1.25. A zero takes the item's Count, rounded to
                                        // 3 decimals.
                                        qty = ((qty == 0)) ? Math.Round(restricted[i].Count, 3, MidpointRounding.AwayFromZero) : (qty / (decimal)1000);
                                    }
                                    else if (quantityWeightBarcodeType != QuantityWeightBarcodeType.Quantity)
                                    {
                                        // Otherwise, unless the mode is Quantity, the number is
                                        // divided by the price scaled by 10^Digits. Example: 1250
                                        // at price 5 with 2 digits gives 1250 / 500 = 2.5.
                                        qty = qty / (restricted[i].Price * (decimal)Math.Pow(10, host.Scales.Digits));
                                    }
                                }
                            }

                            if (restricted[i].BarCode == ean && !restricted[i].Voided)
                            {
                                bool removable = true;
                                // A Pair of -1 or less means the item is unlinked; linked items
                                // ask the collection whether they can go at this quantity.
                                if (restricted[i].Pair > -1)
                                {
                                    removable = restricted.Removable(restricted[i], qty);
                                }

                                if (removable)
                                {
                                    // Only a zero quantity voids the item; a nonzero scale
                                    // quantity leaves it listed and the loop moves on.
                                    if (qty == 0)
                                    {
                                        restricted[i].Voided = true;

                                        /// Osvjezi listu
                                        RefreshRestrictedItems();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    /// Osvjezi listu
                    RefreshRestrictedItems();
                }
                catch (Discounts.SilentAcceptorException)
                {
                }
                catch (Discounts.AcceptorException eb)
                {
                    Message.Show(this, Strings.List[0], Strings.List[439], new Errors(eb.ErrorPtr).Message);
                }

                // Runs after either catch, so input is cleared even when an acceptor error was
                // shown.
                buffer.Clear();
                whatSearch.OnDelete();
            }

            return true;
        }

        #endregion

        #region Operator

        protected override bool OnOperator(Keys keys)
        {
            // The D operator key is handled as Delete; all other operator keys are left to the
            // caller.
            if (keys == Keys.D)
            {
                OnDelete();
                return true;
            }

            return false;
        }

        #endregion

        #region Digit

        protected override bool OnDigit(char digit)
        {
            /// Cache
            buffer.Append(digit);
            whatSearch.OnDigit(digit);

            return true;
        }

        #endregion

        #endregion

        /// <summary>
        /// Osvjezi listu
        /// </summary>
        private void RefreshRestrictedItems()
        {
            // Rebuilt from scratch on each call, numbering the unvoided items from 1 in collection
            // order.
            Albeno.Pos.Search.ResultCollection results = new Albeno.Pos.Search.ResultCollection();

            int cellNo = 1;

            foreach (RestrictedItems item in restricted)
            {
                if (!item.Voided)
                {
                    // The barcode goes in tag 0 because buttonDelete_Clicked reads it from there.
                    results.Add(new Result(0, cellNo, item.FiscalName, "x " + item.Count.ToString(), new object[] { item.BarCode, string.Empty, string.Empty, string.Empty, string.Empty }));
                    cellNo++;
                }
            }

            resultsSearch.List = results;

            lbFooterCount.Text = results.Count.ToString();

            // After construction, an empty list closes the form, which ends every void path once
            // the last item is voided.
            if (initialized)
            {
                if (results.Count == 0)
                {
                    this.Close();
                }
            }

        }

        #endregion

        #region Private Fields

        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Albeno.Pos.UI.Controls.Button buttonDelete;
        private Albeno.Pos.UI.Controls.Header header;
        private Albeno.Pos.UI.Controls.What whatSearch;
        private System.Windows.Forms.Label lbFooterCount;
        private System.Windows.Forms.Label lbFooter;
        private System.Windows.Forms.Panel panelPaids;
        private System.Windows.Forms.Panel panelFooter;
        private Albeno.Pos.UI.Controls.Results resultsSearch;


        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Supplies the scale barcode patterns and digit count used by OnEnter.
        /// </summary>
        private readonly Host host = null;
        /// <summary>
        /// Decides in OnEnter whether a scale number without flag 4 is divided by the price.
        /// </summary>
        private QuantityWeightBarcodeType quantityWeightBarcodeType;
        #endregion
    }
}
