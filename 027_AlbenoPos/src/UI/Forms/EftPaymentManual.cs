/*
 * Shows a list of card payment methods for the operator to choose from. The sector constructor
 * fills the list from those ECR payment methods of the sector that have both an ECRmode and a
 * matching submethod name, then appends the sector's EftPayment. Choosing an item with Alt+F8 or
 * the filter button stores the chosen PaymentMethod and closes the form. The caller reads the
 * choice from GetPaymentMethod afterwards.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Albeno.Pos.Hosts;
    using static Albeno.Pos.Search;
    using Albeno.Pos.UI.Controls;

    internal class EftPaymentManual : Base
    {
        private Albeno.Pos.Hosts.PaymentMethodDictionary PaymentMethodDictionary;
        private Albeno.Pos.Hosts.PaymentMethod EftPayment251;
        private ResultCollection results = new ResultCollection();
        /// <summary>
        /// Null until OnItemSelect finds a match. It stays null when nothing matches or when the
        /// form is closed without a selection.
        /// </summary>
        private Albeno.Pos.Hosts.PaymentMethod currentMethod;
        /// <summary>
        /// Set only by the sector constructor. With the parameterless constructor, Escape is not
        /// handled.
        /// </summary>
        private bool exitEnabled;
        private string MSG_INFO = "NISTE IZABRALI VRSTU KARTICE";
        private int counterDiscount;
        private Panel panelPaids;
        private Results resultsSearch;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Label labelHeader;
        private Albeno.Pos.UI.Controls.Button buttonFilter;
        private Label label1;
        private System.ComponentModel.Container components;

        public EftPaymentManual()
        {
            this.InitializeComponent();
        }

        public EftPaymentManual(Sector sector)
            : this()
        {
            // Runs after InitializeComponent, so it replaces the RegularPreview model set there.
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularShort;
            exitEnabled = true;

            EftPayment251 = sector.EftPayment;

            string description;

            for (int i = 0; i < sector.PaymentMethodsECR.Count; i++)
            {
                if (!string.IsNullOrEmpty(sector.PaymentMethodsECR[i].ECRmode))
                {
                    description = GetFullDescription(sector, sector.PaymentMethodsECR[i].Id);

                    if (!string.IsNullOrEmpty(description))
                    {
                        // Entries without a submethod name are left out. Each result carries the
                        // method Id, which OnItemSelect later looks up.
                        results.Add(new Result(i + 1, sector.PaymentMethodsECR[i].Id, description, "[" + sector.PaymentMethodsECR[i].ECRmode + "]"));
                    }
                }
            }

            // The EftPayment entry is added even without a submethod name, with fixed fallback
            // texts for its description and its ECRmode.
            if (EftPayment251 != null)
            {
                description = GetFullDescription(sector, EftPayment251.Id);

                results.Add(new Result(sector.PaymentMethodsECR.Count, EftPayment251.Id, (string.IsNullOrEmpty(description) ? "POS Terminal - rezervisano plaćanje" : description),
                        (string.IsNullOrEmpty(EftPayment251.ECRmode) ? "[OSTALE KARTICE]" : EftPayment251.ECRmode)));
            }

            PaymentMethodDictionary = sector.PaymentMethodsECR;
            resultsSearch.List = results;
        }

        /// <summary>
        /// Returns the name of the first card submethod with the given Id. Returns an empty string
        /// when none matches or when the enumeration throws.
        /// </summary>
        private string GetFullDescription(Sector sector, int id)
        {
            string description = string.Empty;

            try
            {
                foreach (PaymentSubmethod paymentSubmethod in sector.Cards.PaymentSubethods)
                {
                    if (paymentSubmethod.Id == id)
                    {
                        description = paymentSubmethod.Name;
                        break;
                    }
                }
            }
            catch
            {
                description = string.Empty;
            }

            return description;
        }

        /// <summary>
        /// Lays out the header, the info label, the filter button wired to OnItemSelect, the end
        /// button wired to Close, and the results list that fills the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelPaids = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonFilter = new Albeno.Pos.UI.Controls.Button();
            this.labelHeader = new System.Windows.Forms.Label();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.panelPaids.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPaids
            // 
            this.panelPaids.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPaids.Controls.Add(this.label1);
            this.panelPaids.Controls.Add(this.buttonFilter);
            this.panelPaids.Controls.Add(this.labelHeader);
            this.panelPaids.Controls.Add(this.buttonEnd);
            this.panelPaids.Controls.Add(this.resultsSearch);
            this.panelPaids.Location = new System.Drawing.Point(2, 1);
            this.panelPaids.Name = "panelPaids";
            this.panelPaids.Size = new System.Drawing.Size(796, 593);
            this.panelPaids.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.label1.Location = new System.Drawing.Point(2, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(791, 39);
            this.label1.TabIndex = 7;
            this.label1.Text = "OPCIJA ZA RUČNO DODAVANJE TRANSAKCIJE KOJA JE VEĆ REALIZOVANA PUTEM TERMINALA";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonFilter
            // 
            this.buttonFilter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonFilter.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonFilter.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonFilter.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonFilter.Location = new System.Drawing.Point(1, 2);
            this.buttonFilter.Name = "buttonFilter";
            this.buttonFilter.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonFilter.Ptr = 3;
            this.buttonFilter.Size = new System.Drawing.Size(173, 39);
            this.buttonFilter.TabIndex = 6;
            this.buttonFilter.Clicked += new System.EventHandler(this.buttonFilter_Clicked);
            // 
            // labelHeader
            // 
            this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.labelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelHeader.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelHeader.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.labelHeader.Location = new System.Drawing.Point(176, 2);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(479, 37);
            this.labelHeader.TabIndex = 5;
            this.labelHeader.Text = "IZABERITE VRSTU PLATNE KARTICE";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(657, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = (short)(632);
            this.buttonEnd.Size = new System.Drawing.Size(137, 39);
            this.buttonEnd.TabIndex = 3;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(0, 83);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(796, 508);
            this.resultsSearch.TabIndex = 4;
            // 
            // EftPaymentManual
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.ClientSize = new System.Drawing.Size(800, 640);
            this.Controls.Add(this.panelPaids);
            this.MinimumSize = new System.Drawing.Size(640, 640);
            this.Name = "EftPaymentManual";
            this.panelPaids.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override bool OnArrow(Keys keys)
        {
            resultsSearch.OnArrow(keys);
            return true;
        }

        /// <summary>
        /// Enter closes the form without calling OnItemSelect, so GetPaymentMethod returns whatever
        /// an earlier selection left.
        /// </summary>
        protected override bool OnEnter()
        {
            Close();
            return true;
        }

        protected override bool OnEscape()
        {
            if (!exitEnabled) return false;

            Close();
            return true;
        }

        /// <summary>
        /// Only Alt+F8 starts a selection, but every other Alt combination is also reported as
        /// handled.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F8: OnItemSelect(); break;
            }

            return true;
        }

        /// <summary>
        /// Tab is always reported as handled and does nothing else.
        /// </summary>
        protected override bool OnTab()
        {
            return true;
        }

        private void buttonEnd_Clicked(object sender, System.EventArgs e)
        {
            if (this.DesignMode) return;

            Close();
        }

        private void buttonFilter_Clicked(object sender, System.EventArgs e)
        {
            if (this.DesignMode) return;

            this.OnItemSelect();
        }
        /// <summary>
        /// Looks up the highlighted result's Id first in the ECR methods and only then in
        /// EftPayment. If neither matches, an alert is shown and the form stays open.
        /// </summary>
        private void OnItemSelect()
        {
            currentMethod = null;

            for (int i = 0; i < PaymentMethodDictionary.Count; i++)
            {
                if (PaymentMethodDictionary[i].Id == results[resultsSearch.Current].Id)
                {
                    currentMethod = PaymentMethodDictionary[i];
                    break;
                }
            }

            if (currentMethod == null && EftPayment251.Id == results[resultsSearch.Current].Id)
            {
                currentMethod = EftPayment251;

            }

            if (currentMethod == null)
            {
                MessageAlert.Show(this, MSG_INFO);
                return;
            }


            Close();
        }
        public Albeno.Pos.Hosts.PaymentMethod GetPaymentMethod
        {
            get { return currentMethod; }
        }
    }
}
