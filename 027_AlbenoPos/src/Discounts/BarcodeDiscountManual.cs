namespace Albeno.Pos.Discounts
{
	using Albeno.Pos.UI;
	using Albeno.Pos.UI.Forms;
	using System.Collections.Generic;

	/// <summary>
	/// Lists the barcode discounts the cashier may enter by hand (one layout: bill or item
	/// discounts). The chosen row's coupon barcode is offered to the receipt modifiers as if it
	/// had been scanned; when they accept it, it joins the receipt's coupons and the dialog
	/// closes. Row 0 of the layout is the column header and cannot be chosen.
	/// </summary>
	internal class BarcodeDiscountManual : Base, IModifierAcceptorExtension
	{
		// Both layouts put the coupon barcode at this place of a row's tags.
		private const int BarcodeTag = 6;

		private readonly ReceiptModifiersManager manager;
		private readonly IList<string> barcodes;

		#region Components

		private System.ComponentModel.IContainer components;
		private Albeno.Pos.UI.Controls.Results results;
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
			this.results = new Albeno.Pos.UI.Controls.Results();
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.buttonChoose = new Albeno.Pos.UI.Controls.Button();
			this.header = new Albeno.Pos.UI.Controls.Header();
			this.SuspendLayout();
			// 
			// results
			// 
			this.results.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.results.Location = new System.Drawing.Point(0, 51);
			this.results.Name = "results";
			this.results.Size = new System.Drawing.Size(800, 549);
			this.results.TabIndex = 0;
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
			// 
			// BarcodeDiscountManual
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.header);
			this.Controls.Add(this.buttonChoose);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.results);
			this.Name = "BarcodeDiscountManual";
			this.Text = "BarcodeDiscountManual";
			this.ResumeLayout(false);
		}

		#endregion

		internal BarcodeDiscountManual(IDiscountBarCodeDManualLayout layout, ReceiptModifiersManager manager, IList<string> barcodes)
		{
			InitializeComponent();
			this.manager = manager;
			this.barcodes = barcodes;
			this.header.Buffer = layout.HeaderInfo;
			this.header.Large = true;
			this.buttonEnd.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
			this.buttonChoose.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
			this.results.ResultExtendedPreviewModel = layout.PreviewModel;
			this.results.List = layout.Results;
			// The first discount row, under the column header row.
			this.results.Select(1);
		}

		#region Event Buttons

		private void buttonChoose_Click(object sender, System.EventArgs e)
		{
			Albeno.Pos.Search.Result row = this.results.Current > 0 ? this.results.List[this.results.Current] : null;
			string barcode = (row == null || row.Tags == null || row.Tags.Length <= BarcodeTag) ? null : row.Tags[BarcodeTag] as string;
			if (string.IsNullOrEmpty(barcode))
			{
				return;
			}

			try
			{
				this.manager.Accept(barcode, this);
				this.barcodes.Add(barcode);
				this.Close();
			}
			catch (SilentAcceptorException)
			{
			}
			catch (AcceptorException ex)
			{
				Message.Show(this, Strings.List[0], Strings.List[439], new Errors(ex.ErrorPtr).Message);
			}
		}

		private void buttonEnd_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#endregion

		#region Keys

		protected override bool OnArrow(System.Windows.Forms.Keys keys)
		{
			return this.results.OnArrow(keys);
		}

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

		#endregion

		#region IModifierAcceptorExtension

		public string Extend(string identifier, bool explicitChoice, IList<ReceiptRecord> records)
		{
			return string.Empty;
		}

		public bool AskForChoice(string message, string footer)
		{
			return Permit.Show(this, message, footer);
		}

		public void ShowMessage(string header, string message, string footer)
		{
			Message.Show(this, header, message, footer);
		}

		#endregion
	}
}
