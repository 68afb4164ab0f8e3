using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Lets the cashier pick how the buyer's id is entered, from a list of choices and their
    /// captions. After the form closes, Result holds the choice, or None if it was ended.
    /// </summary>
    internal class CashAccountBuyersIdButtonChoice : Base
    {
        private String selectedCode;
        private CashAccountBuyersIdButtonChoiceType result;

        #region Designer

        private IContainer components;
        private List list;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonChoose;
        private Albeno.Pos.UI.Controls.Header header;

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.list = new Albeno.Pos.UI.Controls.List();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonChoose = new Albeno.Pos.UI.Controls.Button();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.SuspendLayout();

            this.list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.list.Location = new System.Drawing.Point(0, 40);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(800, 560);
            this.list.TabIndex = 0;
            this.list.Selected += new System.EventHandler(this.list_Selected);

            this.buttonEnd.BackColor = System.Drawing.Color.White;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(1, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 1;
            this.buttonEnd.Click += new EventHandler(this.buttonEnd_Click);

            this.buttonChoose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonChoose.BackColor = System.Drawing.Color.White;
            this.buttonChoose.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(238)));
            this.buttonChoose.Location = new System.Drawing.Point(700, 0);
            this.buttonChoose.Name = "buttonChoose";
            this.buttonChoose.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonChoose.Ptr = 39;
            this.buttonChoose.Size = new System.Drawing.Size(100, 40);
            this.buttonChoose.TabIndex = 2;
            this.buttonChoose.Click += new EventHandler(this.buttonChoose_Click);

            this.header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.header.Location = new System.Drawing.Point(100, 0);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(600, 40);
            this.header.TabIndex = 3;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.header);
            this.Controls.Add(this.buttonChoose);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.list);
            this.Name = "CashAccountBuyersIdButtonChoice";
            this.Text = "CashAccountBuyersIdButtonChoice";
            this.ResumeLayout(false);
        }
        #endregion

        public CashAccountBuyersIdButtonChoice(Dictionary<CashAccountBuyersIdButtonChoiceType, String> listOfChoise, Int32 ptr)
        {
            InitializeComponent();
            foreach (var item in listOfChoise)
            {
                list.Add(item.Key.ToString(), item.Value);
            }
            list.SelectFirst();
            this.header.Ptr = ptr;
        }

        private void buttonChoose_Click(Object sender, EventArgs e)
        {
            Enum.TryParse<CashAccountBuyersIdButtonChoiceType>(this.selectedCode, out result);
            Close();
        }

        private void buttonEnd_Click(Object sender, EventArgs e)
        {
            result = CashAccountBuyersIdButtonChoiceType.None;
            Close();
        }

        private void list_Selected(Object sender, EventArgs e)
        {
            this.selectedCode = this.list.SelectedCode;
        }

        protected override bool OnArrow(Keys keys)
        {
            switch (keys)
            {
                case Keys.Up:
                    this.list.SelectPrevious();
                    return true;
                case Keys.Down:
                    this.list.SelectNext();
                    return true;
            }
            return false;
        }

        protected override Boolean OnEscape()
        {
            this.buttonEnd_Click(null, null);
            return false;
        }

        protected override Boolean OnEnter()
        {
            this.buttonChoose_Click(null, null);
            return false;
        }

        public CashAccountBuyersIdButtonChoiceType Result
        {
            get { return this.result; }
        }
    }
}
