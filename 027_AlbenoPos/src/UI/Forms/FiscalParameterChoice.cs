/*
 * Lets the user pick one of three fiscal parameter codes from the rows reportA, reportB and
 * reportC. base.Ptr holds the picked row, 0 to 2. Each row's Mastered handler sets Ptr and clears
 * Master on the other two, so one row stays selected. OK or Enter sets Result to the code at
 * SetParameterList[Ptr] and closes; End or Escape sets Result to an empty string and closes. The
 * caller reads Result afterwards.
 */
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Controls;

    /// <summary>
    /// Shows fiscal parameter gui.
    /// </summary>
    internal class FiscalParameterChoice : Base
    {
        private readonly Albeno.Pos.Devices.IFiscal fiscal;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Container components;
        private Albeno.Pos.UI.Controls.Header headerReports;
        private Label labelDate;
        private Albeno.Pos.UI.Controls.Report reportA;
        private Albeno.Pos.UI.Controls.Report reportB;
        private Albeno.Pos.UI.Controls.Report reportC;
        /// <summary>
        /// Codes in row order: index 0 for reportA, 1 for reportB and 2 for reportC; filled only by
        /// OInitnDavidMk.
        /// </summary>
        private IList<string> SetParameterList = new List<string>();

        /// <summary>
        /// Initializes fiscal parameter choice gui.
        /// </summary>
        public FiscalParameterChoice(Albeno.Pos.Devices.IFiscal fiscal)
        {
            this.InitializeComponent();
            // The code list is filled only for this device type, and buttonOk_Clicked needs an
            // entry at Ptr.
            if (fiscal is Albeno.Pos.Devices.FpFX1300mk)
                this.OInitnDavidMk();

            if (!Base.Touch)
            {
                // Hiding the buttons leaves them enabled, so OnEnter and OnEscape still reach
                // their handlers from the keyboard.
                this.buttonOk.Visible = this.buttonEnd.Visible = false;
            }
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            Result = string.Empty;
            Close();
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            // Ptr 0, 1 or 2 closes the form with the chosen code left in Result.
            Result = SetParameterList[Ptr];
            switch (Ptr)
            {
                case 0:
                case 1:
                case 2:
                    this.Close();
                    return;
            }
        }

        /// <summary>
        /// Each Mastered handler keeps Ptr and the selected row in step; Ptr is assigned nowhere
        /// else in this class.
        /// </summary>
        private void reportBack_Mastered(object sender, EventArgs e)
        {
            Ptr = 0;
            reportB.Master = false;
            reportC.Master = false;
        }

        private void reportNext_Mastered(object sender, EventArgs e)
        {
            Ptr = 1;
            reportA.Master = false;
            reportC.Master = false;
        }

        private void reportC_Mastered(object sender, EventArgs e)
        {
            Ptr = 2;
            reportA.Master = false;
            reportB.Master = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.headerReports = new Albeno.Pos.UI.Controls.Header();
            this.labelDate = new System.Windows.Forms.Label();
            this.reportB = new Albeno.Pos.UI.Controls.Report();
            this.reportA = new Albeno.Pos.UI.Controls.Report();
            this.reportC = new Albeno.Pos.UI.Controls.Report();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(238)));
            this.buttonEnd.Location = new Point(0, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new Size(100, 40);
            this.buttonEnd.TabIndex = 9;
            this.buttonEnd.Click += new EventHandler(this.buttonEnd_Clicked);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonOk.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonOk.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonOk.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(238)));
            this.buttonOk.Location = new Point(700, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonOk.Ptr = 215;
            this.buttonOk.Size = new Size(100, 40);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Clicked);
            // 
            // headerReports
            // 
            this.headerReports.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.headerReports.Location = new Point(0, 0);
            this.headerReports.Name = "headerReports";
            this.headerReports.Ptr = 757;
            this.headerReports.Size = new Size(800, 40);
            this.headerReports.TabIndex = 7;
            // 
            // labelDate
            // 
            this.labelDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelDate.BackColor = Color.FromArgb(195, 194, 184);
            this.labelDate.Font = new Font("Tahoma", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(238)));
            this.labelDate.ForeColor = Color.WhiteSmoke;
            this.labelDate.Location = new Point(0, 40);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new Size(800, 40);
            this.labelDate.TabIndex = 10;
            this.labelDate.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // reportB
            // 
            this.reportB.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.reportB.Location = new Point(0, 300);
            this.reportB.Name = "reportB";
            this.reportB.Ptr = 755;
            this.reportB.Size = new Size(800, 44);
            this.reportB.TabIndex = 18;
            this.reportB.Mastered += new EventHandler(this.reportNext_Mastered);
            // 
            // reportA
            // 
            this.reportA.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.reportA.Location = new Point(0, 256);
            this.reportA.Master = true;
            this.reportA.Name = "reportA";
            this.reportA.Ptr = 754;
            this.reportA.Size = new Size(800, 44);
            this.reportA.TabIndex = 17;
            this.reportA.Text = "asdasdas";
            this.reportA.Mastered += new EventHandler(this.reportBack_Mastered);
            // 
            // reportC
            // 
            this.reportC.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.reportC.Location = new Point(0, 344);
            this.reportC.Name = "reportC";
            this.reportC.Ptr = 756;
            this.reportC.Size = new Size(800, 44);
            this.reportC.TabIndex = 19;
            this.reportC.Mastered += new EventHandler(this.reportC_Mastered);
            // 
            // FiscalParameterChoice
            // 
            this.AutoScaleBaseSize = new Size(5, 14);
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.reportC);
            this.Controls.Add(this.reportB);
            this.Controls.Add(this.reportA);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.headerReports);
            this.Name = "FiscalParameterChoice";
            this.ResumeLayout(false);
        }

        private void OInitnDavidMk()
        {
            reportA.Visible = true;
            reportB.Visible = true;
            reportC.Visible = true;

            reportA.Ptr = 754;
            reportB.Ptr = 755;
            reportC.Ptr = 756;
            SetParameterList.Add("1853");
            SetParameterList.Add("101");
            SetParameterList.Add("102");
        }

       

        protected override bool OnArrow(Keys keys)
        {
            switch (keys)
            {
                case Keys.Down:
                    switch (Ptr)
                    {
                        // Down and Up only set Master on the neighbouring row, and Ptr follows
                        // once that row's Mastered handler runs, if setting Master raises it. Up
                        // at row 0 and Down at row 2 do nothing.
                        case 0: reportB.Master = true;
                            break;
                        case 1: reportC.Master = true;
                            break;
                    }
                    break;
                case Keys.Up:
                    switch (Ptr)
                    {
                        case 1: reportA.Master = true;
                            break;
                        case 2: reportB.Master = true;
                            break;
                    }
                    break;
            }
            return true;
        }

        protected override bool OnEnter()
        {
            if (buttonOk.Enabled)
            {
                this.buttonOk_Clicked(null, null);
            }
            return true;
        }

        protected override bool OnEscape()
        {
            if (buttonEnd.Enabled)
            {
                this.buttonEnd_Clicked(null, null);
            }
            return true;
        }

        public string Result { get; set; }
    }
}
