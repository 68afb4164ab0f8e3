/*
 * Shows a partner line, a second text line and a basket's contents, then closes with one of three
 * outcomes that the caller reads from Result afterwards. The Ok, End and optional special buttons
 * each set that outcome and close the form. The key hooks call those same handlers, so keys and
 * clicks give the same results: Escape cancels, N confirms, M picks the special outcome, and
 * arrows scroll the basket.
 */
using Albeno.Pos;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Button = Albeno.Pos.UI.Controls.Button;

namespace Albeno.Pos.UI.Forms
{
    internal class Basket : Base
    {
        /// <summary>
        /// Keeps the enum's default value until one of the three click handlers sets it.
        /// </summary>
        private ThreeStateResultType result;

        private Container components;

        private System.Windows.Forms.Label labelPartner;

        private Albeno.Pos.UI.Controls.Button buttonOk;

        private Albeno.Pos.UI.Controls.Button buttonSpecial;

        private Albeno.Pos.UI.Controls.Button buttonEnd;

        private Albeno.Pos.UI.Controls.Header headerSearch;

        private System.Windows.Forms.Label labelPtr;

        private Albeno.Pos.UI.Controls.Baskets basketsBasket;

        public ThreeStateResultType Result
        {
            get
            {
                return this.result;
            }
        }

        /// <summary>
        /// InitializeComponent has to run first, because the labels and the basket control filled
        /// here are created inside it.
        /// </summary>
        public Basket(string partner, string ptr, Albeno.Pos.Basket basket)
        {
            this.InitializeComponent();
            this.labelPartner.Text = partner;
            this.labelPtr.Text = ptr;
            this.basketsBasket.Basket = basket;
        }

        /// <summary>
        /// Call this before the user acts: the special button starts hidden, and its handler
        /// ignores presses while it is hidden.
        /// </summary>
        public void EnableSpecial(int buttonTextPtr)
        {
            this.buttonSpecial.Ptr = buttonTextPtr;
            this.buttonSpecial.Visible = true;
        }

        private void buttonEnd_Clicked(object sender, System.EventArgs e)
        {
            this.result = ThreeStateResultType.Cancel;
            this.Close();
        }

        private void buttonSpecial_Clicked(object sender, System.EventArgs e)
        {
            // This check is needed because OnOperator calls this handler for M directly, even when
            // the button was never shown.
            if (!this.buttonSpecial.Visible)
            {
                return;
            }
            this.result = ThreeStateResultType.Special;
            this.Close();
        }

        private void buttonOk_Clicked(object sender, System.EventArgs e)
        {
            this.result = ThreeStateResultType.Ok;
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

        protected override bool OnArrow(System.Windows.Forms.Keys keys)
        {
            this.basketsBasket.OnArrow(keys);
            return true;
        }

        protected override bool OnEscape()
        {
            this.buttonEnd_Clicked(null, null);
            return true;
        }

        /// <summary>
        /// Only N and M trigger a handler, and every key reports true, including those that do
        /// nothing.
        /// </summary>
        protected override bool OnOperator(System.Windows.Forms.Keys keys)
        {
            Keys operatorKey = keys;
            switch (operatorKey)
            {
                case Keys.N:
                    this.buttonOk_Clicked(null, null);
                    break;
                case Keys.M:
                    this.buttonSpecial_Clicked(null, null);
                    break;
            }
            return true;
        }

        private void InitializeComponent()
        {
            this.labelPartner = new System.Windows.Forms.Label();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonSpecial = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.headerSearch = new Albeno.Pos.UI.Controls.Header();
            this.labelPtr = new System.Windows.Forms.Label();
            this.basketsBasket = new Albeno.Pos.UI.Controls.Baskets();
            this.SuspendLayout();
            this.labelPartner.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labelPartner.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
            this.labelPartner.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
            this.labelPartner.ForeColor = System.Drawing.Color.White;
            this.labelPartner.Location = new System.Drawing.Point(0, 40);
            this.labelPartner.Name = "labelPartner";
            this.labelPartner.Size = new System.Drawing.Size(800, 20);
            this.labelPartner.TabIndex = 17;
            this.labelPartner.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonOk.Location = new System.Drawing.Point(700, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 146;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 16;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            this.buttonSpecial.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonSpecial.Location = new System.Drawing.Point(600, 0);
            this.buttonSpecial.Name = "buttonSpecial";
            this.buttonSpecial.Size = new System.Drawing.Size(100, 40);
            this.buttonSpecial.TabIndex = 16;
            this.buttonSpecial.Visible = false;
            this.buttonSpecial.Clicked += new System.EventHandler(this.buttonSpecial_Clicked);
            this.buttonEnd.Location = new System.Drawing.Point(0, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 15;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            this.headerSearch.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.headerSearch.Location = new System.Drawing.Point(0, 0);
            this.headerSearch.Name = "headerSearch";
            this.headerSearch.Ptr = 154;
            this.headerSearch.Size = new System.Drawing.Size(800, 40);
            this.headerSearch.TabIndex = 14;
            this.labelPtr.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labelPtr.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
            this.labelPtr.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
            this.labelPtr.ForeColor = System.Drawing.Color.Black;
            this.labelPtr.Location = new System.Drawing.Point(0, 60);
            this.labelPtr.Name = "labelPtr";
            this.labelPtr.Size = new System.Drawing.Size(800, 20);
            this.labelPtr.TabIndex = 18;
            this.labelPtr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.basketsBasket.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.basketsBasket.Location = new System.Drawing.Point(0, 80);
            this.basketsBasket.Name = "basketsBasket";
            this.basketsBasket.Size = new System.Drawing.Size(800, 520);
            this.basketsBasket.TabIndex = 19;
            base.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            base.ClientSize = new System.Drawing.Size(800, 600);
            base.Controls.Add(this.basketsBasket);
            base.Controls.Add(this.labelPtr);
            base.Controls.Add(this.labelPartner);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.buttonSpecial);
            base.Controls.Add(this.buttonEnd);
            base.Controls.Add(this.headerSearch);
            base.Name = "Basket";
            this.ResumeLayout(false);
        }
    }
}
