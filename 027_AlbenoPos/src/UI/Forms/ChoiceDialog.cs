using System.ComponentModel;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Full-screen picker in the style of BacksChoices: a header, a list of choices and the End and
    /// Choose buttons. The dialogs that let the cashier pick one entry derive from it and read
    /// SelectedCode (or SelectedIndex) after it closes; Result is Ok (DialogResult OK) only when Choose (or Enter) closed it.
    /// </summary>
    class ChoiceDialog : Base
    {
        private string selectedCode;
        private string selectedLabel;
        private ThreeStateResultType result = ThreeStateResultType.Cancel;
        private IContainer components;

        public ChoiceDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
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
            // ChoiceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.header);
            this.Controls.Add(this.buttonChoose);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.list);
            this.Name = "ChoiceDialog";
            this.ResumeLayout(false);
        }

        private UI.Controls.List list;
        private UI.Controls.Button buttonEnd;
        private UI.Controls.Button buttonChoose;
        protected UI.Controls.Header header;

        /// <summary>
        /// Adds one entry; the first one added is selected.
        /// </summary>
        protected void AddChoice(string code, string label)
        {
            list.Add(code, label);
            if (selectedCode == null)
            {
                selectedCode = code;
                selectedLabel = label;
                list.SelectFirst();
            }
        }

        private void buttonChoose_Click(object sender, System.EventArgs e)
        {
            result = ThreeStateResultType.Ok;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonEnd_Click(object sender, System.EventArgs e)
        {
            result = ThreeStateResultType.Cancel;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void list_Selected(object sender, System.EventArgs e)
        {
            selectedCode = list.SelectedCode;
            selectedLabel = list.SelectedLabel;
        }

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
            buttonEnd_Click(null, null);
            return false;
        }

        protected override bool OnEnter()
        {
            buttonChoose_Click(null, null);
            return false;
        }

        /// <summary>
        /// The selected entry's code; the first entry until another is selected, so it can be read
        /// without showing the dialog when there is only one.
        /// </summary>
        public string SelectedCode => selectedCode;

        public string SelectedLabel => selectedLabel;

        public ThreeStateResultType Result => result;
    }
}
