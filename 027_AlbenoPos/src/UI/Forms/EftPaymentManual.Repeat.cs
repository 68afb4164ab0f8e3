/*
 * Shows a list of card payment methods so the operator can record a transaction already completed
 * on the terminal. The Sector constructor lists each ECR method that has an ECRmode and a card
 * sub-method description, plus the sector's EftPayment entry. The filter button or Alt+F8 maps the
 * highlighted row's Id back to a PaymentMethod and closes the form. GetPaymentMethod, read after
 * closing, returns that method, or null when the form was closed by Enter, Escape or End without a
 * selection.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.Windows.Forms;
    using static Albeno.Pos.Search;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.Hosts;
    using System.Drawing;

    internal class EftPaymentManual : Base
    {
        private PaymentMethodDictionary PaymentMethodDictionary;
        private PaymentMethod EftPayment251;
        private bool exitEnabled;
        /// <summary>
        /// Rows are read back with resultsSearch.Current as the index, so their order must match
        /// the displayed list.
        /// </summary>
        private ResultCollection results = new ResultCollection();
        private int counterDiscount;
        private Panel panelPaids;
        private Results resultsSearch;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Label labelHeader;
        private Albeno.Pos.UI.Controls.Button buttonFilter;
        private Label label1;
        private System.ComponentModel.Container components;
        private PaymentMethod currentMethod;
        /// <summary>
        /// Shown when the highlighted row's Id resolves to no method, and the form stays open.
        /// </summary>
        private string MSG_INFO = "NISTE IZABRALI VRSTU KARTICE";

        public EftPaymentManual()
        {
            InitializeComponent();
        }

        public EftPaymentManual(Sector sector) : this()
        {
            // This overrides the RegularPreview model set in InitializeComponent.
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularShort;

            exitEnabled = true;

            // EFT payment for code 251
            EftPayment251 = sector.EftPayment;

            // EFT Payment methods
            string fullDescription;
            for (int k = 0; k < sector.PaymentMethodsECR.Count; k++)
            {
                if (!string.IsNullOrEmpty(sector.PaymentMethodsECR[k].ECRmode))
                {
                    // The description comes from the card sub-method with the same Id. ECR methods
                    // without one are left out of the list.
                    fullDescription = GetFullDescription(sector, sector.PaymentMethodsECR[k].Id);

                    if (!string.IsNullOrEmpty(fullDescription))
                        results.Add(new Result(k + 1, sector.PaymentMethodsECR[k].Id, fullDescription, "[" + sector.PaymentMethodsECR[k].ECRmode + "]"));
                }
            }

            if (EftPayment251 != null)
            {
                fullDescription = GetFullDescription(sector, EftPayment251.Id);
                // The EftPayment entry is listed even without a description, using fallback texts.
                // Its position number is the count of ECR methods.
                results.Add(new Result(
                                        sector.PaymentMethodsECR.Count,
                                        EftPayment251.Id,
                                        string.IsNullOrEmpty(fullDescription) ? "POS Terminal - rezervisano plaćanje" : fullDescription,
                                        string.IsNullOrEmpty(EftPayment251.ECRmode) ? "[OSTALE KARTICE]" : EftPayment251.ECRmode
                                      ));
            }

            PaymentMethodDictionary = sector.PaymentMethodsECR;
            resultsSearch.List = results;
        }

        /// <summary>
        /// Returns the name of the first sub-method whose Id equals id. It returns empty when there
        /// is none or when reading the card list throws.
        /// </summary>
        private string GetFullDescription(Sector sector, int id)
        {
            string desc = string.Empty;

            try
            {
                foreach (PaymentSubmethod pm in sector.Cards.PaymentSubethods)
                {
                    if (pm.Id == id)
                    {
                        desc = pm.Name;
                        break;
                    }
                }
            }
            catch
            {
                desc = string.Empty;
            }

            return desc;
        }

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
            this.buttonEnd.Ptr = 632;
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
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        protected override bool OnArrow(Keys keys)
        {
            // Arrow keys move the highlight in the results list.
            resultsSearch.OnArrow(keys);
            return true;
        }

        protected override bool OnEnter()
        {
            // Enter closes the form without resolving the highlighted row, so currentMethod keeps
            // whatever an earlier selection left.
            Close();
            return true;
        }

        protected override bool OnEscape()
        {
            // exitEnabled is set only by the Sector constructor, so a form built without a sector
            // does not handle Escape.
            if (!exitEnabled)
                return false;

            Close();

            return true;
        }

        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                // Alt+F8 does the same as the filter button.
                case Keys.F8:
                    OnItemSelect();
                    break;
            }
            return true;
        }

        protected override bool OnTab()
        {
            // Tab is consumed and does nothing.
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;
            Close();
        }

        private void buttonFilter_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;
            OnItemSelect();
        }

        private void OnItemSelect()
        {
            currentMethod = null;

            // The first ECR method whose Id equals the highlighted row's Id wins.
            for (int k = 0; k < PaymentMethodDictionary.Count; k++)
            {
                if (PaymentMethodDictionary[k].Id == results[resultsSearch.Current].Id)
                {
                    currentMethod = PaymentMethodDictionary[k];
                    break;
                }
            }

            // Ids not found among the ECR methods fall back to the sector's EftPayment. For
            // example, a row with that Id selects EftPayment251.
            if (currentMethod == null && EftPayment251 != null && EftPayment251.Id == results[resultsSearch.Current].Id)
                currentMethod = EftPayment251;

            if (currentMethod == null)
            {
                MessageAlert.Show(this, MSG_INFO);
                return;
            }

            // The form closes only after a method was resolved.
            Close();
        }

        public PaymentMethod GetPaymentMethod
        {
            get { return currentMethod; }
        }
    }
}
