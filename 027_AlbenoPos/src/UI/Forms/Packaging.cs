/*
 * Lets the operator confirm packaging quantities for a set of covers, given as id and quantity
 * pairs. OnInit asks the host for each item's data and adds a secondary packaging row where the
 * pair dictionary names one. It then fills the count column. The keypad and keyboard edit counts
 * through digitsPackaging. Either the list's LastItemFinished event or the Ok button runs
 * FinishCover, which gathers the rows with a positive count, asks for confirmation in a Permit
 * dialog and closes the form on Ok. The caller reads the result through GetCoverItems.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.Formats;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Albeno.Pos.UI.Forms
{
    internal class Packaging : Base
    {
        private readonly Hosts.Host host = null;

        private System.ComponentModel.Container components = null;
        private Albeno.Pos.UI.Controls.Header headerPackaging;
        private Albeno.Pos.UI.Controls.Packaging PackagingList;
        private System.Windows.Forms.Panel holderDigits;
        private Albeno.Pos.UI.Controls.Button buttonClear;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Albeno.Pos.UI.Controls.Digits digitsPackaging;
        private System.Windows.Forms.Panel panelLeft;

        private int ID_852 = 856;
        private int ID_853 = 857;
        private int ID_854 = 858;

        /// <summary>
        /// The result list. FinishCover clears it whenever there is nothing to confirm or the
        /// Permit dialog is not answered with Ok.
        /// </summary>
        private IList<CoverItems> CoverItemsList = new List<CoverItems>();
        /// <summary>
        /// Pairs each row added by AddCoverToList with the record the host filled for it;
        /// FinishCover uses it to find the record for each row.
        /// </summary>
        private IDictionary<ReceiptItem, ReceiptRecord> CoverItems = new Dictionary<ReceiptItem, ReceiptRecord>();
        private IDictionary<int, PackagingSecondary> DictionaryPairPackaging = new Dictionary<int, PackagingSecondary>();
        private ReceiptItemCollection receiptCollection = new ReceiptItemCollection();

               
        public Packaging(Hosts.Host host, IEnumerable<KeyValuePair<int, decimal>> covers, IDictionary<int, PackagingSecondary> dictionaryPairPackaging)
        {
            InitializeComponent();

            this.host = host;

            // Replaces the header text pointer set in InitializeComponent.
            headerPackaging.Ptr = ID_852;

            PackagingList.View = false;
            digitsPackaging.Owner = PackagingList;

            // Without touch input the on-screen keypad is hidden; keyboard keys still reach
            // digitsPackaging through the OnDigit, OnDelete and OnDecimal overrides.
            if (!Touch)
                holderDigits.Visible = false;

            DictionaryPairPackaging = dictionaryPairPackaging;

            // The list is filled before these two handlers are attached, so events the list raises
            // during OnInit do not reach them. CurrentChanged is already wired in
            // InitializeComponent, so it does run.
            OnInit(covers);

            PackagingList.LastItemFinished += new EventHandler(PackagingList_LastItemFinished);
            PackagingList.OnClearCountCurrentRow += new EventHandler(PackagingList_OnClearCountCurrentRow);
        }

        private void InitializeComponent()
        {
            this.headerPackaging = new Albeno.Pos.UI.Controls.Header();
            this.PackagingList = new Albeno.Pos.UI.Controls.Packaging();
            this.holderDigits = new System.Windows.Forms.Panel();
            this.buttonClear = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.digitsPackaging = new Albeno.Pos.UI.Controls.Digits();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.holderDigits.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPackaging
            // 
            this.headerPackaging.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPackaging.Location = new System.Drawing.Point(0, 0);
            this.headerPackaging.Name = "headerPackaging";
            this.headerPackaging.Ptr = 124;
            this.headerPackaging.Size = new System.Drawing.Size(800, 40);
            this.headerPackaging.TabIndex = 2;
            // 
            // PackagingList
            // 
            this.PackagingList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PackagingList.Location = new System.Drawing.Point(0, 40);
            this.PackagingList.Name = "PackagingList";
            this.PackagingList.Size = new System.Drawing.Size(800, 310);
            this.PackagingList.TabIndex = 4;
            this.PackagingList.CurrentChanged += new System.EventHandler(this.PackagingList_CurrentChanged);
            this.PackagingList.LimitCount += new System.EventHandler(this.PackagingList_LimitCount);
            // 
            // holderDigits
            // 
            this.holderDigits.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.holderDigits.Controls.Add(this.buttonClear);
            this.holderDigits.Controls.Add(this.buttonEnd);
            this.holderDigits.Controls.Add(this.buttonOk);
            this.holderDigits.Controls.Add(this.digitsPackaging);
            this.holderDigits.Location = new System.Drawing.Point(0, 2);
            this.holderDigits.Name = "holderDigits";
            this.holderDigits.Size = new System.Drawing.Size(800, 246);
            this.holderDigits.TabIndex = 0;
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClear.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonClear.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonClear.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonClear.Location = new System.Drawing.Point(457, 3);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonClear.Ptr = 130;
            this.buttonClear.Size = new System.Drawing.Size(100, 60);
            this.buttonClear.TabIndex = 26;
            this.buttonClear.Clicked += new System.EventHandler(this.buttonClear_Clicked);
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(457, 183);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(100, 60);
            this.buttonEnd.TabIndex = 28;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(457, 63);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonOk.Ptr = 855;
            this.buttonOk.Size = new System.Drawing.Size(100, 120);
            this.buttonOk.TabIndex = 27;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // digitsPackaging
            // 
            this.digitsPackaging.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.digitsPackaging.Location = new System.Drawing.Point(557, 3);
            this.digitsPackaging.Name = "digitsPackaging";
            this.digitsPackaging.Size = new System.Drawing.Size(240, 240);
            this.digitsPackaging.TabIndex = 15;
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.holderDigits);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelLeft.Location = new System.Drawing.Point(0, 350);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(800, 250);
            this.panelLeft.TabIndex = 3;
            // 
            // Packaging
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.PackagingList);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.headerPackaging);
            this.Name = "Packaging";
            this.holderDigits.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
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

        /// <summary>
        /// Set once the list's LastItemFinished event has run FinishCover, so that the Ok button
        /// does not run it a second time. Any edit, clear or row change resets it.
        /// </summary>
        bool LastItemFinished = false;

        private void PackagingList_LastItemFinished(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            FinishCover();

            LastItemFinished = true;
        }

        private void PackagingList_OnClearCountCurrentRow(object sender, EventArgs e)
        {
            if (DesignMode)
                return;
            LastItemFinished = false;
        }

        void PackagingList_CurrentChanged(object sender, EventArgs e)
        {
            // Re-attaches the keypad to the list whenever a real row (not -1) becomes current.
            if (PackagingList.Current != -1)
            {
                digitsPackaging.Owner = PackagingList;
            }
            LastItemFinished = false;
        }

        private void PackagingList_LimitCount(object sender, EventArgs e)
        {
            Message.Show(this, Strings.List[2], Strings.List[ID_853], Strings.List[81]);
        }

        private void buttonClear_Clicked(object sender, EventArgs e)
        {
            // The keypad is reset only when the list reports a count.
            if (PackagingList.HasCount)
                digitsPackaging.OnReset();

            LastItemFinished = false;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            Close();
        }

        private void FinishCover()
        {
            // With no count, the selection moves to the first row and an alert is shown;
            // CoverItemsList is left as it is.
            if (!PackagingList.HasCount)
            {
                PackagingList.SetCurrentPosition(0);
                MessageAlert.Show(this, Strings.List[ID_854]);
                return;
            }

            CoverItemsList.Clear();

            ReceiptRecord record;
            decimal count;

            foreach (ReceiptItem receiptItem in PackagingList.List)
            {
                if (CoverItems.ContainsKey(receiptItem))
                {
                    record = CoverItems[receiptItem];
                    // Rows with a zero or negative count are skipped, so only quantities actually
                    // entered reach the result.
                    count = receiptItem.Count;
                    if (count > 0)
                        CoverItemsList.Add(new CoverItems(record, receiptItem, count));
                }
            }

            if (CoverItemsList.Count == 0)
            {
                MessageAlert.Show(this, Strings.List[ID_854]);
                return;
            }

            StringCollection permitContents = new StringCollection();

            // Each line has 27 leading spaces, then the count and the display name. For example, a
            // count of 3 for "Box" becomes 27 spaces + "[3x]  Box".
            foreach (CoverItems coverrItemsList in CoverItemsList)
					permitContents.Add(string.Format("{2}[{1}x]  {0}", coverrItemsList.ReceiptItem.Fiscal.NameItemScreenDisplay, 
                        coverrItemsList.Count.ToString("N0", Digits.LocalFull), new string(' ', 27)));

            Permit permit = new Permit(permitContents, Strings.List[204], true);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(this);
            ThreeStateResultType result = permit.Result;

            // A declined confirmation empties the result and leaves the form open, so the operator
            // can edit the counts and finish again.
            if (result != ThreeStateResultType.Ok)
            {
                CoverItemsList.Clear();
                return;
            }

            Close();
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            // Enter is processed first so the value typed on the keypad is committed. If that
            // commit makes the list raise LastItemFinished, FinishCover has already run and the
            // flag skips a second run.
            OnEnter();

            if (!LastItemFinished)
                FinishCover();

            LastItemFinished = false;
        }

        private void OnInit(IEnumerable<KeyValuePair<int, decimal>> covers)
        {
            receiptCollection.Clear();
            string error = string.Empty;
            bool errortrue = false;

            IDictionary<int, decimal> dictionaryOld = new Dictionary<int, decimal>();
            // Tracks the index each successful add gets in receiptCollection. It is also
            // incremented when an add fails, but any failure sets errortrue and these indices are
            // then never used.
            int key = -1;
            PackagingSecondary secondary = null;
            int count;
            int rest;

            foreach (var cover in covers)
            {
                key++;

                error = AddCoverToList(cover.Key, cover.Value, ReceiptItemPackagingStatusType.PrimaryPackaging);

                if (error.Length > 0)
                {
                    Message.Show(this, Strings.List[2], Strings.List[ID_853], error);
                    errortrue = true;
                }
                //!!! PKT 4.9.3.1.1.3.2.2.2.1. DODAJE TO SEKUNDARNO PAKOVANJE, AKO TAKO TREBA TO PAKOVANJE
                else
                {
                    secondary = null;

                    try
                    {
                        // The indexer throws when a cover has no entry in the pair dictionary. The
                        // empty catch below turns that into "no secondary row". It also swallows
                        // any other exception in this block, such as a decimal division by a zero
                        // CountPackageBase.
                        secondary = DictionaryPairPackaging[cover.Key];
                        if (secondary != null && secondary.Id > 0)
                        {
                            // Worked example: quantity 25 with CountPackageBase 12 gives count 2
                            // and rest 1, so 3 secondary packages are recorded. Quantity 24 gives
                            // 2 and rest 0, so 2 are recorded.
                            count = (int)(cover.Value / secondary.CountPackageBase);
                            rest = (int)cover.Value % (int)secondary.CountPackageBase;
                            if (rest != 0)
                                count++;

                            key++;
                            error = AddCoverToList(secondary.Id, count, ReceiptItemPackagingStatusType.SecondaryPackaging);

                            if (error.Length > 0)
                            {
                                Message.Show(this, Strings.List[2], Strings.List[ID_853], error);
                                errortrue = true;
                            }
                           
                            /// OSTATAK
                            if (rest != 0)
                                count--;

                            if (count > 0)
                                dictionaryOld.Add(key, count);
                        }
                    }
                    catch { }
                }
            }

            // The list is bound only when every add succeeded, so the indices in dictionaryOld
            // match the rows.
            if (!errortrue)
            {
                //!!! PKT 4.9.3.1.1.3.2.2.3. UNOSI BROJ SEKUNDARNIH KUTIJA U POLJE KOLICINA
                Ptr = 1;
                digitsPackaging.Owner = PackagingList;
                PackagingList.List = receiptCollection;
               
                foreach (var items in dictionaryOld)
                {
                    PackagingList.List[items.Key].Count = (int)items.Value;
                }
                
                foreach (ReceiptItem receiptItem in PackagingList.List)
                {
                    if (receiptItem.ReceiptItemPackagingStatusType == ReceiptItemPackagingStatusType.PrimaryPackaging)
                        receiptItem.Count = (int)receiptItem.CountNotAccepted;
                }

                PackagingList.ValidateCurrentCount(0);
            }
        }

        private string AddCoverToList(int id, decimal count, ReceiptItemPackagingStatusType packagingStatusType)
        {
            ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
            ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
            //!!! PKT 4.9.3.1.1.3.2.2.2. UPIT KASI ZA PODATKE O ARTIKLU/ULAZAK U FUNKCIJU KASINE TRANZAKCIJE
            Errors errors = host.Record(record, receiptItem, 6, id, null, 0);

            if (errors == null)
            {
               //!!! PKT 4.9.3.1.1.3.2.2.2. UPIT KASI ZA PODATKE O ARTIKLU/UPISUJE VRACENE PODATKE U POLJA VEZE - 0.
                receiptItem.CountNotAccepted = (int)count;//informativno
                receiptItem.ReceiptItemPackagingStatusType = packagingStatusType;
                receiptCollection.Add(receiptItem);
                //!!! PKT 4.9.3.1.1.3.2.2.2. UPIT KASI ZA PODATKE O ARTIKLU/UPISUJE VRACENE PODATKE U POLJA VEZE - 0, KRAJ.

                CoverItems.Add(receiptItem, record);
                // An empty string signals success to OnInit, which tests its Length.
                return string.Empty;
            }
            else
                return errors.Message;
        }
     
        protected override bool OnArrow(Keys keys)
        {
            // Arrow keys are forwarded to the list only after OnInit has bound it and set Ptr to
            // 1.
            if (Ptr == 1)
                PackagingList.OnArrow(keys);
            return true;
        }

        protected override bool OnDecimal()
        {
            LastItemFinished = false;
            digitsPackaging.OnDecimal();
            return true;
        }

        protected override bool OnDelete()
        {
            LastItemFinished = false;
            digitsPackaging.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            LastItemFinished = false;
            digitsPackaging.OnDigit(digit);
            return true;
        }

        protected override bool OnEnter()
        {
            digitsPackaging.OnEnter();
            return true;
        }

        protected override bool OnEscape()
        {
            // Escape acts like the End button, but only while that button is enabled.
            if (buttonEnd.Enabled)
                buttonEnd_Clicked(null, null);
            return true;
        }

        /// <summary>
        /// Does nothing and returns true, as the other overrides do.
        /// </summary>
        protected override bool OnMultiply()
        {
            return true;
        }

        protected override bool OnOperator(Keys keys)
        {
            switch (keys)
            {
                // The B operator key acts like the Ok button while it is enabled.
                case Keys.B:
                    if (buttonOk.Enabled)
                        buttonOk_Clicked(null, null);
                    break;
            }
            return true;
        }

        protected override bool OnTab()
        {
            return true;
        }

        /// <summary>
        /// Returns the live result list, not a copy.
        /// </summary>
        internal IList<CoverItems> GetCoverItems
        {
            get { return CoverItemsList; }
        }
    }

    /// <summary>
    /// Holds one confirmed row: the host record, the receipt item and the count as it stood when
    /// FinishCover ran.
    /// </summary>
    internal class CoverItems
    {
        internal ReceiptRecord Record { get; private set; }
        internal ReceiptItem ReceiptItem { get; private set; }
        internal decimal Count { get; private set; }

        internal CoverItems(ReceiptRecord _record, ReceiptItem _receiptItem, decimal _count)
        {
            Record = _record;
            ReceiptItem = _receiptItem;
            Count = _count;
        }
    }
}
