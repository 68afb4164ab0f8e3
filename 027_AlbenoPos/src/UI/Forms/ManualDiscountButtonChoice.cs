/*
 * Lets the user pick one discount type from a list and exposes it as Result once the form closes.
 * The constructor fills the list from a dictionary, using each key's enum name as the row code and
 * the value as its text, then selects the first row. Choosing parses the selected code back into a
 * DiscountType. Ending sets Result to DiscountType.Null. Arrow keys move the selection, Escape
 * ends and Enter chooses.
 */
namespace Albeno.Pos.UI.Forms
{
	using Albeno.Pos;
	using Albeno.Pos.Discounts;
	using Albeno.Pos.UI.Controls;
	using Albeno.Pos.UI.Graphics;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal class ManualDiscountButtonChoice : Base
	{
        private DiscountType result;
        #region Components

        private System.ComponentModel.IContainer components;
        private Albeno.Pos.UI.Controls.List list;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonChoose;
        private Albeno.Pos.UI.Controls.Header header;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.list = new Albeno.Pos.UI.Controls.List();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonChoose = new Albeno.Pos.UI.Controls.Button();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.list.Location = new System.Drawing.Point(0, 51);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(800, 549);
            this.list.TabIndex = 0;
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(1, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(121, 45);
            this.buttonEnd.TabIndex = 1;
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonChoose
            // 
            this.buttonChoose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonChoose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonChoose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonChoose.Location = new System.Drawing.Point(678, 1);
            this.buttonChoose.Name = "buttonChoose";
            this.buttonChoose.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonChoose.Ptr = 39;
            this.buttonChoose.Size = new System.Drawing.Size(121, 45);
            this.buttonChoose.TabIndex = 2;
            this.buttonChoose.Click += new System.EventHandler(this.buttonChoose_Click);
            // 
            // header
            // 
            this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.header.Location = new System.Drawing.Point(123, 0);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(554, 47);
            this.header.TabIndex = 3;
            this.header.Text = "header";
            // 
            // ManualDiscountButtonChoice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.header);
            this.Controls.Add(this.buttonChoose);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.list);
            this.Name = "ManualDiscountButtonChoice";
            this.Text = "ManualDiscountButtonChoice";
            this.ResumeLayout(false);

        }

        #endregion

        #region ManualDiscountButtonChoice Ctor

        public ManualDiscountButtonChoice(Dictionary<Albeno.Pos.Discounts.DiscountType, string> listOfChoise, int ptr)
        {
            InitializeComponent();
            // Reading the current extended style and OR-ing in WS_EX_COMPOSITED keeps the other
            // style bits and makes Windows paint the form and its children double-buffered.
            int val = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
            val |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, val); 
            this.InitializeList(listOfChoise);
            this.header.Ptr = ptr;
            this.header.Large = true;
            this.buttonEnd.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
            this.buttonChoose.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
        }

        private void InitializeList(Dictionary<Albeno.Pos.Discounts.DiscountType, string> listOfChoise)
        {
            foreach (KeyValuePair<DiscountType, string> d in listOfChoise)
            {
                // The key's enum name is the row code that buttonChoose_Click parses back.
                this.list.Add(d.Key.ToString(), d.Value, 3, 65, Albeno.Pos.UI.Graphics.Fonts.Bold18);
            }
            this.list.SelectFirst();
        }
         
        #endregion

        #region Event Buttons

        private void buttonChoose_Click(object sender, System.EventArgs e)
        {            
            this.result = Albeno.Pos.Discounts.DiscountType.Null;
            // On failure TryParse writes the enum's default value into result, overwriting the
            // Null set just before.
            Enum.TryParse<DiscountType>(this.list.SelectedCode, out this.result);
            this.Close();            
        }

        private void buttonEnd_Click(object sender, System.EventArgs e)
        {            
            this.result = Albeno.Pos.Discounts.DiscountType.Null;
            this.Close();
        }

		#endregion

        #region Keys

        /// <summary>
        /// Up and Down move the selection; Right and any other key are reported as unhandled.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            switch (keys)
            {
                case Keys.Up:
                    {
                        this.list.SelectPrevious();
                        return true;
                    }
                case Keys.Down:
                    {
                        this.list.SelectNext();
                        return true;
                    }
                case Keys.Right:
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Escape behaves like the end button and Enter like the choose button; both still return
        /// false.
        /// </summary>
        protected override bool OnEscape()
        {
            this.buttonEnd_Click(null, null);
            return false;
        }

        protected override bool OnEnter()
        {
            this.buttonChoose_Click(null, null);
            return false;
        }

        /// <summary>
        /// Meant to be read after the form closes; before any choice it holds the enum's default
        /// value.
        /// </summary>
        public DiscountType Result
        {
            get { return this.result; }
        }
        #endregion


    }
}
