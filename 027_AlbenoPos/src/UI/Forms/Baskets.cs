/*
 * Lets the user pick one entry from a result collection shown under a partner line, and hands it
 * back through the public Result field. Ok or Enter stores the entry at the list control's current
 * position and closes. End or Escape stores null and closes. Arrow keys go to the list control to
 * move that position.
 */
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Button = Albeno.Pos.UI.Controls.Button;

namespace Albeno.Pos.UI.Forms
{
    internal class Baskets : Base
    {
        /// <summary>
        /// This is null after a cancel, so callers must check it before use.
        /// </summary>
        public Albeno.Pos.Search.Result Result;

        private Albeno.Pos.UI.Controls.Button buttonOk;

        private Albeno.Pos.UI.Controls.Button buttonEnd;

        private System.Windows.Forms.Label labelReports;

        private Albeno.Pos.UI.Controls.Results resultsBasket;

        private Albeno.Pos.UI.Controls.Header headerSearch;

        private Container components;

        public Baskets(string partner, ResultCollection results)
        {
            this.InitializeComponent();
            this.labelReports.Text = partner;
            this.resultsBasket.List = results;
        }

        /// <summary>
        /// Chains to the first constructor so the controls exist, then replaces the header text
        /// pointer and turns the partner text black instead of white.
        /// </summary>
        public Baskets(string partner, ResultCollection results, int headerPtr)
            : this(partner, results)
        {
            this.headerSearch.Ptr = headerPtr;
            this.labelReports.ForeColor = Albeno.Pos.UI.Graphics.Colors.Black;
        }

        private void InitializeComponent()
        {
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.headerSearch = new Albeno.Pos.UI.Controls.Header();
            this.labelReports = new System.Windows.Forms.Label();
            this.resultsBasket = new Albeno.Pos.UI.Controls.Results();
            this.SuspendLayout();
            this.buttonOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonOk.Location = new System.Drawing.Point(700, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 39;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 12;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            this.buttonEnd.Location = new System.Drawing.Point(0, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 11;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            this.headerSearch.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.headerSearch.Location = new System.Drawing.Point(0, 0);
            this.headerSearch.Name = "headerSearch";
            this.headerSearch.Ptr = 157;
            this.headerSearch.Size = new System.Drawing.Size(800, 40);
            this.headerSearch.TabIndex = 10;
            this.labelReports.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labelReports.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
            this.labelReports.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
            this.labelReports.ForeColor = System.Drawing.Color.White;
            this.labelReports.Location = new System.Drawing.Point(0, 40);
            this.labelReports.Name = "labelReports";
            this.labelReports.Size = new System.Drawing.Size(800, 40);
            this.labelReports.TabIndex = 13;
            this.labelReports.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.resultsBasket.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.resultsBasket.Location = new System.Drawing.Point(0, 80);
            this.resultsBasket.Name = "resultsBasket";
            this.resultsBasket.Size = new System.Drawing.Size(800, 520);
            this.resultsBasket.TabIndex = 14;
            base.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            base.ClientSize = new System.Drawing.Size(800, 600);
            base.Controls.Add(this.resultsBasket);
            base.Controls.Add(this.labelReports);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.buttonEnd);
            base.Controls.Add(this.headerSearch);
            base.Name = "Baskets";
            this.ResumeLayout(false);
        }

        private void buttonEnd_Clicked(object sender, System.EventArgs e)
        {
            this.Result = null;
            this.Close();
        }

        private void buttonOk_Clicked(object sender, System.EventArgs e)
        {
            // The entry returned is whichever one OnArrow last moved the list control's Current
            // to.
            this.Result = this.resultsBasket.List[this.resultsBasket.Current];
            this.Close();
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
            this.resultsBasket.OnArrow(keys);
            return true;
        }

        protected override bool OnEnter()
        {
            this.buttonOk_Clicked(null, null);
            return true;
        }

        protected override bool OnEscape()
        {
            this.buttonEnd_Clicked(null, null);
            return true;
        }
    }
}
