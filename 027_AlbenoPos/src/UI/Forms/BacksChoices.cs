/*
 * A modal form lets the user pick one entry from a set of BacksChoice items and reports the pick
 * and whether it was confirmed or cancelled. The constructor builds the designer controls, turns
 * on composited painting for the window, fills the list and passes headerPtr to the header.
 * Selection events from the list copy the current code and label into fields that SelectedCode and
 * SelectedLabel expose. The choose and end buttons, or Enter and Escape, set Result and close the
 * form, so callers read all three properties after it closes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    class BacksChoices : Base
    {
        private string selectedCode;
        private string selectedLabel;
        /// <summary>
        /// If the form closes by any path other than the two button handlers, result keeps the
        /// enum's zero value.
        /// </summary>
        private ThreeStateResultType result;
        private IContainer components;

        public BacksChoices(int headerPtr, IEnumerable<BacksChoice> choices)
        {
            InitializeComponent();
            // Reading Handle forces the window to be created here. WS_EX_COMPOSITED makes the
            // window and its children paint double-buffered, which reduces flicker while the list
            // redraws.
            int exstyle = NativeWinAPI.GetWindowLong(this.Handle,
               NativeWinAPI.GWL_EXSTYLE);
            exstyle |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE,
                      exstyle);
            // Must follow InitializeComponent, since list is created there.
            InitializeList(choices);
            header.Ptr = headerPtr;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.list.Location = new System.Drawing.Point(0, 40);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(800, 560);
            this.list.TabIndex = 0;
            this.list.Selected += new System.EventHandler(this.list_Selected);
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(1, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 1;
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonChoose
            // 
            this.buttonChoose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonChoose.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonChoose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonChoose.Location = new System.Drawing.Point(700, 0);
            this.buttonChoose.Name = "buttonChoose";
            this.buttonChoose.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonChoose.Ptr = 39;
            this.buttonChoose.Size = new System.Drawing.Size(100, 40);
            this.buttonChoose.TabIndex = 2;
            this.buttonChoose.Click += new System.EventHandler(this.buttonChoose_Click);
            // 
            // header
            // 
            this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.header.Location = new System.Drawing.Point(100, 0);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(600, 40);
            this.header.TabIndex = 3;
            this.header.Text = "header";
            // 
            // BacksChoices
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.header);
            this.Controls.Add(this.buttonChoose);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.list);
            this.Name = "BacksChoices";
            this.Text = "BacksChoices";
            this.ResumeLayout(false);

        }

        #endregion

        private UI.Controls.List list;
        private UI.Controls.Button buttonEnd;
        private UI.Controls.Button buttonChoose;
        private UI.Controls.Header header;

        /// <summary>
        /// Each row's code is the choice's Id as a string, so SelectedCode returns, for example,
        /// "42" for Id 42.
        /// </summary>
        void InitializeList(IEnumerable<BacksChoice> choices)
        {
            foreach(var choice in choices)
            {
                list.Add(choice.Id.ToString(), choice.Name);
            }
            list.SelectFirst();
        }

        private void buttonChoose_Click(object sender, System.EventArgs e)
        {
            result = ThreeStateResultType.Ok;
            Close();
        }

        private void buttonEnd_Click(object sender, System.EventArgs e)
        {
            result = ThreeStateResultType.Cancel;
            Close();
        }

        /// <summary>
        /// This handler is the only writer of the selection fields, so both stay null until the
        /// list raises Selected.
        /// </summary>
        private void list_Selected(object sender, System.EventArgs e)
        {
            selectedCode = list.SelectedCode;
            selectedLabel = list.SelectedLabel;
        }

        #region Base Overrides

        /// <summary>
        /// Up and Down move the list selection and report the key as handled; every other arrow
        /// returns false.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            switch (keys)
            {
                case Keys.Up: list.SelectPrevious(); return true;
                case Keys.Down: list.SelectNext(); return true;
            }
            return false;
        }

        protected override bool OnEscape()
        {
            // Reuses the button handler so Escape and the end button give the same Cancel result.
            buttonEnd_Click(null, null);
            return false;
        }

        protected override bool OnEnter()
        {
            // Reuses the button handler so Enter and the choose button give the same Ok result.
            buttonChoose_Click(null, null);
            return false;
        }

        #endregion

        public string SelectedCode => selectedCode;

        public string SelectedLabel => selectedLabel;

        public ThreeStateResultType Result => result;
    }
}
