/*
 * Shows a read-only list of scanned items, built from ItemPreview entries by one of two preview
 * managers, with optional caption, header and footer texts. The constructor chosen sets the
 * layout. The first uses ItemsPreviewDifference with the BillPreview2 model and shows only an OK
 * button. The second uses ItemsPreviewBasic with BillPreview, shows a cancel button, and puts a
 * computed total in the right footer when none is given. The user's choice comes back through
 * Result: OK and F11 set Ok, Cancel and F12 set Cancel, while Enter and Escape close the form
 * without changing it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Formats;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Preview of the scanned items.
	/// </summary>
	internal class ScannedItemsPreview : Base
	{
		#region Fields

		private readonly Draft draft;
		private bool exitEnabled;
		private decimal totalDiscount;
		private decimal totalDiscountOnly;
		private ThreeStateResultType result;
		#endregion

		#region Constructors
		public ScannedItemsPreview()
		{
			// Double buffering is turned on before the controls are built. This constructor leaves
			// exitEnabled false, so Escape goes unhandled on forms made only with it.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
		}

		public ScannedItemsPreview(IList<ItemPreview> list, string header, string footer, string footerLeft, string footerRight, int buttOk, string captionHeader) : this()
		{
			this.resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.BillPreview2;
			exitEnabled = true;
			IItemsPreviewManager itemsPreviewManager = new ItemsPreviewDifference(list);
			totalDiscount = itemsPreviewManager.TotalPrice;

			// Each label keeps its designer text when its argument is null or empty.
			if (!string.IsNullOrEmpty(captionHeader))
			{
				this.lbCaptionHeader.Text = captionHeader;
			}

			if (!string.IsNullOrEmpty(header))
			{
				this.lbDialogHeader.Text = header;
			}

			if (!string.IsNullOrEmpty(footer))
			{
				this.lbDialogFooter.Text = footer;
			}

			if (!string.IsNullOrEmpty(footerLeft))
			{
				this.lbFooterLeft.Text = footerLeft;
			}
			if (!string.IsNullOrEmpty(footerRight))
			{
				this.lbFooterRight.Text = footerRight;
			}

			// The Ptr value comes from the caller; only OK is visible in this layout.
			this.buttonOk.Ptr = buttOk;
			this.buttonCancel.Visible = false;

			this.resultsSearch.List = itemsPreviewManager.Results;
		}

		public ScannedItemsPreview(IList<ItemPreview> list, string header, string footer, string footerLeft, string footerRight, int buttOk, int buttCancel, string captionHeader) : this()
		{
		    this.resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.BillPreview;
			exitEnabled = true;
			IItemsPreviewManager itemsPreviewManager = new ItemsPreviewBasic(list);
			totalDiscount = itemsPreviewManager.TotalPrice;

			if (!string.IsNullOrEmpty(captionHeader))
			{
				this.lbCaptionHeader.Text = captionHeader;
			}

			if (!string.IsNullOrEmpty(header))
			{
				this.lbDialogHeader.Text = header;
			}

			if (!string.IsNullOrEmpty(footer))
			{
				this.lbDialogFooter.Text = footer;
			}

			if (!string.IsNullOrEmpty(footerLeft))
			{
				this.lbFooterLeft.Text = footerLeft;
			}
			if (!string.IsNullOrEmpty(footerRight))
			{
				this.lbFooterRight.Text = footerRight;
			}
			else
			{
				// With no right footer given, shows the total with two decimals formatted by
				// Digits.LocalFull. For example, a TotalPrice of 12.5 gives "[TOTAL]= 12.50" with
				// that format's separators.
				this.lbFooterRight.Text = string.Format("[TOTAL]= {0}", totalDiscount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull));
			}

			this.buttonOk.Ptr = buttOk;
			this.buttonCancel.Ptr = buttCancel;
			this.resultsSearch.List = itemsPreviewManager.Results;
		}
		#endregion

		#region Component Designer generated code

		private System.Windows.Forms.Panel panelPaids;
		private Albeno.Pos.UI.Controls.Results resultsSearch;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label lbDialogHeader;
		private System.Windows.Forms.Label lbDialogFooter;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Button buttonCancel;
		private System.Windows.Forms.Label lbFooterRight;
		private System.Windows.Forms.Label lbFooterLeft;
		private System.Windows.Forms.Label lbCaptionHeader;
		private System.ComponentModel.Container components = null;
		private void InitializeComponent()
		{
			this.panelPaids = new System.Windows.Forms.Panel();
			this.lbCaptionHeader = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lbDialogHeader = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
			this.lbDialogFooter = new System.Windows.Forms.Label();
			this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lbFooterRight = new System.Windows.Forms.Label();
			this.lbFooterLeft = new System.Windows.Forms.Label();
			this.panelPaids.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPaids
			// 
			this.panelPaids.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelPaids.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.panelPaids.Controls.Add(this.lbCaptionHeader);
			this.panelPaids.Controls.Add(this.panel3);
			this.panelPaids.Controls.Add(this.panel2);
			this.panelPaids.Controls.Add(this.resultsSearch);
			this.panelPaids.Location = new System.Drawing.Point(2, 1);
			this.panelPaids.Name = "panelPaids";
			this.panelPaids.Size = new System.Drawing.Size(796, 593);
			this.panelPaids.TabIndex = 1;
			// 
			// lbCaptionHeader
			// 
			this.lbCaptionHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbCaptionHeader.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.lbCaptionHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbCaptionHeader.ForeColor = System.Drawing.Color.FromArgb(150, 40, 40);
			this.lbCaptionHeader.Location = new System.Drawing.Point(3, 3);
			this.lbCaptionHeader.Name = "lbCaptionHeader";
			this.lbCaptionHeader.Size = new System.Drawing.Size(790, 34);
			this.lbCaptionHeader.TabIndex = 8;
			this.lbCaptionHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel3
			// 
			this.panel3.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.panel3.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.lbDialogHeader);
			this.panel3.Location = new System.Drawing.Point(81, 458);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(635, 74);
			this.panel3.TabIndex = 6;
			// 
			// lbDialogHeader
			// 
			this.lbDialogHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDialogHeader.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.lbDialogHeader.Font = new System.Drawing.Font("Tahoma", 10.25F, System.Drawing.FontStyle.Bold);
			this.lbDialogHeader.ForeColor = System.Drawing.Color.FromArgb(150, 40, 40);
			this.lbDialogHeader.Location = new System.Drawing.Point(11, 12);
			this.lbDialogHeader.Name = "lbDialogHeader";
			this.lbDialogHeader.Size = new System.Drawing.Size(612, 50);
			this.lbDialogHeader.TabIndex = 7;
			this.lbDialogHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel2
			// 
			this.panel2.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.buttonOk);
			this.panel2.Controls.Add(this.buttonCancel);
			this.panel2.Controls.Add(this.lbDialogFooter);
			this.panel2.Location = new System.Drawing.Point(81, 532);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(635, 59);
			this.panel2.TabIndex = 5;
			// 
			// buttonOk
			// 
			this.buttonOk.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonOk.ButtonKeysArgs = System.Windows.Forms.Keys.None;
			this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonOk.Location = new System.Drawing.Point(11, 10);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonOk.Ptr = 6;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 8;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonCancel.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonCancel.ButtonKeysArgs = System.Windows.Forms.Keys.None;
			this.buttonCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonCancel.Location = new System.Drawing.Point(524, 10);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonCancel.Ptr = 7;
			this.buttonCancel.Size = new System.Drawing.Size(100, 40);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);
			// 
			// lbDialogFooter
			// 
			this.lbDialogFooter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDialogFooter.BackColor = System.Drawing.Color.White;
			this.lbDialogFooter.Font = new System.Drawing.Font("Tahoma", 10.25F, System.Drawing.FontStyle.Bold);
			this.lbDialogFooter.ForeColor = System.Drawing.Color.FromArgb(150, 40, 40);
			this.lbDialogFooter.Location = new System.Drawing.Point(131, 7);
			this.lbDialogFooter.Name = "lbDialogFooter";
			this.lbDialogFooter.Size = new System.Drawing.Size(372, 41);
			this.lbDialogFooter.TabIndex = 6;
			this.lbDialogFooter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// resultsSearch
			// 
			this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.resultsSearch.Location = new System.Drawing.Point(0, 40);
			this.resultsSearch.Name = "resultsSearch";
			this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
			this.resultsSearch.Size = new System.Drawing.Size(796, 417);
			this.resultsSearch.TabIndex = 4;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.lbFooterRight);
			this.panel1.Controls.Add(this.lbFooterLeft);
			this.panel1.Location = new System.Drawing.Point(2, 595);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(796, 43);
			this.panel1.TabIndex = 5;
			// 
			// lbFooterRight
			// 
			this.lbFooterRight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbFooterRight.BackColor = System.Drawing.Color.White;
			this.lbFooterRight.Font = new System.Drawing.Font("Tahoma", 10.25F, System.Drawing.FontStyle.Bold);
			this.lbFooterRight.ForeColor = System.Drawing.Color.FromArgb(150, 40, 40);
			this.lbFooterRight.Location = new System.Drawing.Point(435, 4);
			this.lbFooterRight.Name = "lbFooterRight";
			this.lbFooterRight.Size = new System.Drawing.Size(335, 34);
			this.lbFooterRight.TabIndex = 8;
			this.lbFooterRight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbFooterLeft
			// 
			this.lbFooterLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.lbFooterLeft.BackColor = System.Drawing.Color.White;
			this.lbFooterLeft.Font = new System.Drawing.Font("Tahoma", 10.25F, System.Drawing.FontStyle.Bold);
			this.lbFooterLeft.ForeColor = System.Drawing.Color.FromArgb(150, 40, 40);
			this.lbFooterLeft.Location = new System.Drawing.Point(27, 4);
			this.lbFooterLeft.Name = "lbFooterLeft";
			this.lbFooterLeft.Size = new System.Drawing.Size(320, 34);
			this.lbFooterLeft.TabIndex = 7;
			this.lbFooterLeft.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ScannedItemsPreview
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.Color.FromArgb(39, 39, 39);
			this.ClientSize = new System.Drawing.Size(800, 640);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panelPaids);
			this.MinimumSize = new System.Drawing.Size(640, 640);
			this.Name = "ScannedItemsPreview";
			this.panelPaids.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region On Events

		/// <summary>
		/// OnArrow
		/// </summary>
		/// <returns></returns>
		protected override bool OnArrow(Keys keys)
		{
			// Arrow keys are passed to the result list.
			resultsSearch.OnArrow(keys);
			return true;
		}

		/// <summary>
		/// OnEnter
		/// </summary>
		/// <returns></returns>
		protected override bool OnEnter()
		{
			// Enter closes the form without setting Result, so Result keeps its earlier value.
			this.Close();
			return true;
		}

		/// <summary>
		/// OnEscape
		/// </summary>
		/// <returns></returns>
		protected override bool OnEscape()
		{
			// Returning false reports Escape as unhandled when exiting is not enabled; both list
			// constructors enable it.
			if (!exitEnabled)
			{
				return false;
			}
			this.Close();
			return true;
		}

		/// <summary>
		/// OnTab
		/// </summary>
		/// <returns></returns>
		protected override bool OnTab()
		{
			// Tab is reported as handled, with no action taken.
			return true;
		}

		#region OnClicked Events

		/// <summary>
		/// buttonOk_Clicked
		/// </summary>
		private void buttonOk_Clicked(object sender, EventArgs e)
		{
			// Result is set before Close, so it is already in place when a caller reads it after
			// the form closes.
			this.result = ThreeStateResultType.Ok;
			this.Close();
		}

		/// <summary>
		/// buttonCancel_Clicked
		/// </summary>
		private void buttonCancel_Clicked(object sender, EventArgs e)
		{
			this.result = ThreeStateResultType.Cancel;
			this.Close();
		}

		#endregion

		#region Override On Cmd Key

		/// <summary>
		/// ProcessCmdKey
		/// </summary>
		/// <param name="message"></param>
		/// <param name="keys"></param>
		/// <returns></returns>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 256 is WM_KEYDOWN. Only F11 and F12 are consumed here; other keys go to the base
			// handling.
			if (message.Msg == 256)
			{
				Keys value = keys;
				switch (value)
				{
					case Keys.F12:
						this.buttonCancel_Clicked(null, null);
						return true;
					case Keys.F11:
						this.buttonOk_Clicked(null, null);
						return true;
				}
			}
			return base.ProcessCmdKey(ref message, keys);
		}
		#endregion

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Result
		/// </summary>
		public ThreeStateResultType Result
		{
			// The setter lets a caller preset the value that Enter or Escape will leave in place.
			set
			{
				this.result = value;
			}
			get
			{
				return this.result;
			}
		}

		#endregion

	}
}
