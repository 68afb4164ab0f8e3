/*
 * A touch-screen dialog where the operator picks an archive type from a list and types a date,
 * then opens the print-log form for that type and date. Selecting a list row stores its code and
 * switches the date control's Ptr. The Enter key, the choose button and an Enter inside the date
 * edit all run buttonChoose_Click, which parses the code into result and calls OnOk. Digit and
 * delete keys go to digitsMaster, whose Owner is the date control, and Up and Down move the list
 * selection.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using System.Collections.Generic;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class PosTransactionArchiveChoise : Base
    {
        /// <summary>
        /// Enum name of the selected row, set by list_Selected; it stays null until the list raises
        /// Selected.
        /// </summary>
        string selectedCode;
        PosTransactionArchiveChoiseType result;
        Albeno.Pos.UI.Controls.Date dateStart;
        Albeno.Pos.UI.Controls.Digits digitsMaster;
        readonly IFormatDater formatDater;
        readonly Host host;
        readonly IFiscal fiscal;
        System.ComponentModel.IContainer components;
        Albeno.Pos.UI.Controls.List list;
        Albeno.Pos.UI.Controls.Button buttonEnd;
        Albeno.Pos.UI.Controls.Button buttonChoose;
        Albeno.Pos.UI.Controls.Header header;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region typical

        private void InitializeComponent()
        {
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.dateStart = new Albeno.Pos.UI.Controls.Date();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.buttonChoose = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.list = new Albeno.Pos.UI.Controls.List();
            this.SuspendLayout();
            // 
            // digitsMaster
            // 
            this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsMaster.Location = new System.Drawing.Point(280, 359);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 20;
            // 
            // dateStart
            // 
            this.dateStart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateStart.Location = new System.Drawing.Point(4, 44);
            this.dateStart.Name = "dateStart";
            this.dateStart.Ptr = 960;
            this.dateStart.Size = new System.Drawing.Size(793, 40);
            this.dateStart.TabIndex = 19;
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
            // buttonChoose
            // 
            this.buttonChoose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonChoose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonChoose.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonChoose.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonChoose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonChoose.Location = new System.Drawing.Point(700, 0);
            this.buttonChoose.Name = "buttonChoose";
            this.buttonChoose.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonChoose.Ptr = 39;
            this.buttonChoose.Size = new System.Drawing.Size(100, 40);
            this.buttonChoose.TabIndex = 2;
            this.buttonChoose.Click += new System.EventHandler(this.buttonChoose_Click);
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(1, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 1;
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // list
            // 
            this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.list.Location = new System.Drawing.Point(4, 90);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(793, 263);
            this.list.TabIndex = 0;
            this.list.Selected += new System.EventHandler(this.list_Selected);
            // 
            // PosTransactionArchiveChoise
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.digitsMaster);
            this.Controls.Add(this.dateStart);
            this.Controls.Add(this.header);
            this.Controls.Add(this.buttonChoose);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.list);
            this.Name = "PosTransactionArchiveChoise";
            this.Text = "PosTransactionArchiveChoise";
            this.ResumeLayout(false);
        }

        #endregion

        public PosTransactionArchiveChoise(Host host, Dictionary<PosTransactionArchiveChoiseType, string> listOfChoise, int ptr, IFiscal fiscal)
        {
            // InitializeComponent must run first, because InitializeList and the later assignments
            // use the controls it creates.
            InitializeComponent();
            InitializeList(listOfChoise);
            header.Ptr = ptr;
            this.fiscal = fiscal;
            this.host = host;
            dateStart.Master = true;
            digitsMaster.Owner = dateStart;
            formatDater = new FormatDateAddTime();
            dateStart.EditsEnter += dateStart_EditsEnter;
        }

        void OnOk()
        {
            // Buffer is read only after Validator returns no error. A date before the year 2000 is
            // also refused, so both checks must pass before the print-log form opens.
            Errors error = formatDater.Validator(dateStart.Buffer);
            if (error != null) {
                MessageAlert.Show(this, error.Message);
                return;
            }
            DateTime dateTime = formatDater.Buffer;
            if (dateTime.Year < 2000) {
                MessageAlert.Show(this, "Datum nije u korektnom formatu.");
                return;
            }
            using (var form = new PosTransactionPrintLogOptional(host, dateTime, fiscal, result))
            {
                form.ShowDialog(this);
            }
        }
        void dateStart_EditsEnter(object sender, EventArgs e)
        {
            if (DesignMode)
                return;
            buttonChoose_Click(null, null);
        }
        void InitializeList(Dictionary<PosTransactionArchiveChoiseType, string> listOfChoise)
        {
            foreach (var item in listOfChoise)
            {
                list.Add(item.Key.ToString(), item.Value);
            }
            list.SelectFirst();
        }
        void buttonChoose_Click(object sender, EventArgs e)
        {
            result = PosTransactionArchiveChoiseType.None;
            // TryParse always writes its out argument, so a null or unknown selectedCode leaves
            // result at the enum's zero value, not necessarily None.
            Enum.TryParse(selectedCode,out result);
            OnOk();
        }
        void buttonEnd_Click(object sender, EventArgs e)
        {
            result = PosTransactionArchiveChoiseType.None;
            Close();
        }
        void list_Selected(object sender, EventArgs e)
        {
            selectedCode = list.SelectedCode;
            // CloseDay switches the date control to Ptr 963 and any other code to 960, and
            // Invalidate repaints it with the new setting.
            dateStart.Ptr = selectedCode == "CloseDay" ? 963:960;
            dateStart.Invalidate();
        }

        #region override

        protected override bool OnArrow(Keys keys)
        {
            switch (keys)
            {
                case Keys.Up:
                    list.SelectPrevious();
                    return true;
                case Keys.Down:
                    list.SelectNext();
                    return true;
            }
            return false;
        }

        protected override bool OnDigit(char digit)
        {
            digitsMaster.OnDigit(digit);
            return true;
        }

        protected override bool OnDelete()
        {
            digitsMaster.OnDelete();
            return true;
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
        #endregion
    }
}
