/*
 * A fixed-size modal list dialog that shows a search result collection with a header, a footer
 * message and a formatted item count. The OK and Cancel buttons, F11 and F12, and Escape all set
 * the internal DialogResult and close the form. Callers read that result through Result. Up and
 * Down are passed to the results control for navigation, and every other key-down is swallowed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Albeno.Pos.UI.Controls;
using static Albeno.Pos.Search;
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
	public class ListDialog : Base
	{
		private const int WM_KEYDOWN = 0x100;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Button buttonCancel;
		/// <summary>
		/// Stays at the DialogResult default until a button handler sets it to Yes or No.
		/// </summary>
		private DialogResult result;
		private Results resultsSearch;


        Albeno.Pos.Search.ResultCollection results;
		private System.ComponentModel.Container components = null;
		private Label labelHeader;
		private Label labFooter;
		private Label labCount;

        internal ListDialog(string header, string message, string countText, Albeno.Pos.Search.ResultCollection result)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// InitializeComponent must run before the lines below, because it creates the buttons,
			// labels and results control they write to.
			InitializeComponent();
			// These Ptr values override the 6 and 7 set in InitializeComponent.
			buttonOk.Ptr = 3;
			buttonCancel.Ptr = 632;
			labelHeader.Text = header; labFooter.Text = message;

			// The count is formatted with "N0" under Formats.Digits.LocalFull, which gives grouped
			// digits with no decimals.
			labCount.Text = string.Format("{0}: {1}", countText, result.Count.ToString("N0", Albeno.Pos.Formats.Digits.LocalFull));

			this.results = result;
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
            resultsSearch.List = this.results;
		}

		internal ListDialog()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();

            // This constructor runs the OK handler straight away, so Result is Yes at construction
            // and no list is bound.
            buttonOk_Clicked(null, null);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.labelHeader = new System.Windows.Forms.Label();
            this.labFooter = new System.Windows.Forms.Label();
            this.labCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(117, 574);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 6;
            this.buttonOk.Size = new System.Drawing.Size(131, 43);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.TabStop = false;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonCancel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonCancel.Location = new System.Drawing.Point(552, 574);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonCancel.Ptr = 7;
            this.buttonCancel.Size = new System.Drawing.Size(131, 43);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(117, 55);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(566, 498);
            this.resultsSearch.TabIndex = 5;
            // 
            // labelHeader
            // 
            this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.labelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelHeader.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelHeader.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.labelHeader.Location = new System.Drawing.Point(1, 1);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(798, 39);
            this.labelHeader.TabIndex = 6;
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labFooter
            // 
            this.labFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labFooter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.labFooter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labFooter.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.labFooter.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.labFooter.Location = new System.Drawing.Point(254, 574);
            this.labFooter.Name = "labFooter";
            this.labFooter.Size = new System.Drawing.Size(292, 43);
            this.labFooter.TabIndex = 7;
            this.labFooter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labCount
            // 
            this.labCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labCount.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(204)))), ((int)(((byte)(184)))));
            this.labCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labCount.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labCount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.labCount.Location = new System.Drawing.Point(117, 555);
            this.labCount.Name = "labCount";
            this.labCount.Size = new System.Drawing.Size(566, 17);
            this.labCount.TabIndex = 8;
            this.labCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ListDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.ClientSize = new System.Drawing.Size(800, 646);
            this.Controls.Add(this.labCount);
            this.Controls.Add(this.labFooter);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.MinimumSize = new System.Drawing.Size(800, 646);
            this.Name = "ListDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

		}

		protected override bool OnEscape()
		{
			// Escape behaves like Cancel: Result becomes No. Returning true marks the key as
			// handled.
			buttonCancel_Clicked(null, null);
			return true;
		}

		protected override bool OnTab()
		{
			return true;
		}

		private void buttonOk_Clicked(object sender, EventArgs e)
		{
            result = DialogResult.Yes;
			Close();
		}

		private void buttonCancel_Clicked(object sender, EventArgs e)
		{
			result = DialogResult.No;
			Close();
		}

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
        {
            // Only key-down messages are intercepted. All other messages go to the base class.
            if (message.Msg == WM_KEYDOWN)
            {
                switch (keys)
                {
                    case Keys.F12:
                        buttonCancel_Clicked(null, null);
                        break;

                    case Keys.F11:
                        buttonOk_Clicked(null, null);
                        break;

                    case Keys.Escape:
                        return OnEscape();

                    case Keys.Up:
                    case Keys.Down:
                        // Up and Down go to the results control so the selection can move while
                        // focus stays on the form.
                        resultsSearch.OnArrow(keys);
                        break;

                    case Keys.Right:                       
                        break;
                }

                // Every key-down returns true, so any key not listed here, including Right, is
                // swallowed and never reaches the child controls.
                return true;
            }

            return base.ProcessCmdKey(ref message, keys);
        }

        
        /// <summary>
        /// Yes after OK or F11, and No after Cancel, F12 or Escape.
        /// </summary>
        internal DialogResult Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
