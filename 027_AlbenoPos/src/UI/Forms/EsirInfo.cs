/*
 * Shows fiscal data from the ESIR_API configuration in one results list, either the current tax
 * rates or the configuration attributes. FillTaxes and FillAbout each clear and refill the shared
 * results collection. Each also sets the header text that OnPaint draws and hands the collection
 * to resultsSearch. btnSelector.Ptr records which view is shown and is toggled by the selector
 * button or by Left, Right and Page Up. The form opens on the tax view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.UI.Controls;

using ESIR_API;

using Button = Albeno.Pos.UI.Controls.Button;


namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos;
    using UI;

    /// <summary>
    /// Provides information about current taxes and fiscal attributes.
    /// </summary>
    internal class EsirInfo : Base
    {
        /// <summary>
        /// Shows information about taxes
        /// </summary>
        internal enum EsirInfoType
        {
            /// <summary>
            /// The values are also the Strings.List indices used for the two headers.
            /// </summary>
            AboutTax = 904,
            AboutProduct = 905
        }

        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Results resultsSearch;
        private Albeno.Pos.UI.Controls.Button btnSelector;
        private Container components;

        /// <summary>
        /// Description of object.
        /// </summary>
        private string header = string.Empty;
        /// <summary>
        /// Holds results.
        /// </summary>
        private Albeno.Pos.Search.ResultCollection results = new Albeno.Pos.Search.ResultCollection();
        public EsirInfo()
        {
            InitializeComponent();
            resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.HighLight2D;
            FillTaxes();
            
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.btnSelector = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonEnd.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonEnd.ButtonKeysArgs = Keys.None;
            this.buttonEnd.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(238)));
            this.buttonEnd.Location = new Point(647, 3);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new Size(149, 33);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new EventHandler(this.buttonEnd_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.resultsSearch.Location = new Point(4, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new Size(792, 554);
            this.resultsSearch.TabIndex = 62;
            // 
            // btnSelector
            // 
            this.btnSelector.BackColor = Color.FromArgb(255, 198, 107);
            this.btnSelector.BorderColor = Color.FromArgb(138, 136, 130);
            this.btnSelector.ButtonKeysArgs = Keys.None;
            this.btnSelector.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            this.btnSelector.Location = new Point(4, 3);
            this.btnSelector.Name = "btnSelector";
            this.btnSelector.PressedColor = Color.White;
            this.btnSelector.Ptr = 905;
            this.btnSelector.Size = new Size(201, 33);
            this.btnSelector.TabIndex = 63;
            this.btnSelector.Clicked += new EventHandler(this.btnSelector_Clicked);
            // 
            // EsirInfo
            // 
            this.AutoScaleBaseSize = new Size(5, 14);
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.btnSelector);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonEnd);
            this.Name = "EsirInfo";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Draws elements to the panel.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws a red bar across the top with the header centred in it; the base painting is
            // not called here.
            e.Graphics.FillRectangle(Graphics.Brushes.Red, 1, 1, this.Width - 1, 37);
            e.Graphics.DrawString(this.header, Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 7, this.Width - 2, 20), Graphics.Formats.Center);
        }
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            Close();
            Buffer = string.Empty;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override bool OnEscape()
        {
            buttonEnd_Clicked(null, null);
            return true;
        }
        protected override bool OnArrow(Keys keys)
        {
            // The results list receives every arrow first. Left, Right and Page Up then also
            // switch the view, and the other keys return false as not handled.
            resultsSearch.OnArrow(keys);
            switch (keys)
            {
                case Keys.Prior: case Keys.Left: case Keys.Right:
                    btnSelector_Clicked(this, null);
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Holds buffer.
        /// </summary>
        [Browsable(false)]
        public string Buffer { get; set; }
        /// <summary>
        /// Fill taxes in results list.
        /// </summary>
        private void FillTaxes()
        {
            results.Clear();
            int count = 0;
            foreach (ESIR_API.Taxes taxes in ESIR_API.Configuration.GetAllTaxes)
            {
                // Only tax sets marked Current are listed; if several are, the header keeps the
                // last one's ValidFrom date and time.
                if (!taxes.Current) continue;

                header = string.Format("{0}: {1}  [{2}]", Strings.List[904], taxes.ValidFrom.ToString("dd.MM.yyyy"), taxes.ValidFrom.ToString("HH:mm:ss"));
                foreach (ESIR_API.TaxGroup taxGroup in taxes.TaxGroups)
                {
                    foreach (ESIR_API.Tax tax in taxGroup.Taxes)
                    {
                        count++;
                        // count numbers rows from 1 across all groups; a rate of 20 with label A
                        // shows as "[A]    20 %", with the group name as the second text.
                        results.Add(new Albeno.Pos.Search.Result(count, count, string.Format("[{1}]    {0} %", tax.Rate, tax.FiscalLabel), taxGroup.Name, new object[1]));
                    }
                }
            }
            resultsSearch.List = results;
            Invalidate();
        }
        /// <summary>
        /// Fills about in results list.
        /// </summary>
        private void FillAbout()
        {
            results.Clear();
            int count = 0;
            // One row per attribute key, with the key as text and its dictionary value as the
            // second text.
            foreach (string key in ESIR_API.Configuration.AttributesDictionary.Keys)
            {
                count++;
                results.Add(new Albeno.Pos.Search.Result(count, count, string.Format("{0}", key), ESIR_API.Configuration.AttributesDictionary[key], new object[1]));
                
            }
            header = Strings.List[905];
            resultsSearch.List = results;
            Invalidate();
        }

        private void btnSelector_Clicked(object sender, EventArgs e)
        {
            if(DesignMode) return;
            // A non-null sender flips Ptr between 904 and 905; a null sender keeps the current Ptr
            // and only refills that view.
            int idx = (int)EsirInfoType.AboutTax;
            if (sender != null)
            {
                if (btnSelector.Ptr == (int)EsirInfoType.AboutTax) idx = (int)EsirInfoType.AboutProduct;
                if (btnSelector.Ptr == (int)EsirInfoType.AboutProduct) idx = (int)EsirInfoType.AboutTax;
            }
            else
            {
                idx = btnSelector.Ptr;
            }
            btnSelector.Ptr = idx;
            // The mapping is crossed, with Ptr 904 showing the attributes and Ptr 905 the taxes,
            // so the button's Ptr names the view the next click leads to.
            if (btnSelector.Ptr == (int)EsirInfoType.AboutTax)
            {
                FillAbout();
            }
            if (btnSelector.Ptr == (int)EsirInfoType.AboutProduct)
            {
                FillTaxes();
            }
            Invalidate();
        }
    }
}
