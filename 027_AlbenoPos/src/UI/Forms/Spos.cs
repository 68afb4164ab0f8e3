/*
 * Loads a numbered basket from the host, shows it, and lets the user confirm it with
 * DialogResult.OK, after which the Basket property returns it. Ptr tracks the page: 0 shows the
 * number pad on pageStart, and 1 shows the loaded basket on pageWpos. Loading, confirming and
 * going back each require Permit.Show to succeed for the entered number.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
 
	/// <summary>
	/// Summary description for Spos.
	/// </summary>
	internal class Spos : Base
	{
		public Host _Host;
		#region Windows Form Designer generated code
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Header headerWpos;
		private Number numberWpos;
		private Panel pageStart;
		private Panel pageWpos;
		private Digits digitsWpos;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private System.Windows.Forms.Label labelDate;
		private BasketsSpos basketSpos;
		private Albeno.Pos.UI.Controls.Button buttonBack;
		private System.Windows.Forms.Label labelBuffer;

		/// <summary>Required designer variable</summary>
		private System.ComponentModel.Container components = null;
		#endregion

		public Spos(Host host)
		{
			InitializeComponent();
			_Host = host;
			// Digits typed on the pad go to numberWpos, whose EditsEnter event starts the load.
			digitsWpos.Owner = numberWpos;
			if (!Touch)
			{
				buttonEnd.Visible = buttonOk.Visible = digitsWpos.Visible = false;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing ) 
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor</summary>
		private void InitializeComponent()
		{
			buttonEnd = new Albeno.Pos.UI.Controls.Button();
			headerWpos = new Albeno.Pos.UI.Controls.Header();
			numberWpos = new Albeno.Pos.UI.Controls.Number();
			pageStart = new System.Windows.Forms.Panel();
			digitsWpos = new Albeno.Pos.UI.Controls.Digits();
			pageWpos = new System.Windows.Forms.Panel();
			basketSpos = new Albeno.Pos.UI.Controls.BasketsSpos();
			labelDate = new System.Windows.Forms.Label();
			labelBuffer = new System.Windows.Forms.Label();
			buttonOk = new Albeno.Pos.UI.Controls.Button();
			buttonBack = new Albeno.Pos.UI.Controls.Button();
			pageStart.SuspendLayout();
			pageWpos.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonEnd
			// 
			this.buttonEnd.Location = new System.Drawing.Point(0, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex = 17;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// headerWpos
			// 
			this.headerWpos.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.headerWpos.Location = new System.Drawing.Point(0, 0);
			this.headerWpos.Name = "headerWpos";
			this.headerWpos.Ptr = 396;
			this.headerWpos.Size = new System.Drawing.Size(800, 40);
			this.headerWpos.TabIndex = 16;
			// 
			// numberWpos
			// 
			this.numberWpos.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.numberWpos.Location = new System.Drawing.Point(0, 40);
			this.numberWpos.Name = "numberWpos";
			this.numberWpos.Size = new System.Drawing.Size(800, 40);
			this.numberWpos.TabIndex = 18;
			this.numberWpos.EditsEnter += new System.EventHandler(this.numberWpos_EditsEnter);
			// 
			// pageStart
			// 
			this.pageStart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pageStart.Controls.Add(this.digitsWpos);
			this.pageStart.Location = new System.Drawing.Point(0, 80);
			this.pageStart.Name = "pageStart";
			this.pageStart.Size = new System.Drawing.Size(800, 520);
			this.pageStart.TabIndex = 19;
			// 
			// digitsWpos
			// 
			this.digitsWpos.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.digitsWpos.Location = new System.Drawing.Point(280, 280);
			this.digitsWpos.Name = "digitsWpos";
			this.digitsWpos.Size = new System.Drawing.Size(240, 240);
			this.digitsWpos.TabIndex = 12;
			// 
			// pageWpos
			// 
			this.pageWpos.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pageWpos.Controls.Add(this.basketSpos);
			this.pageWpos.Controls.Add(this.labelDate);
			this.pageWpos.Controls.Add(this.labelBuffer);
			this.pageWpos.Location = new System.Drawing.Point(0, 80);
			this.pageWpos.Name = "pageWpos";
			this.pageWpos.Size = new System.Drawing.Size(800, 520);
			this.pageWpos.TabIndex = 20;
			// 
			// basketSpos
			// 
			this.basketSpos.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.basketSpos.Location = new System.Drawing.Point(0, 40);
			this.basketSpos.Name = "basketSpos";
			this.basketSpos.Size = new System.Drawing.Size(800, 480);
			this.basketSpos.TabIndex = 21;
			// 
			// labelDate
			// 
			this.labelDate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.labelDate.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.labelDate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labelDate.ForeColor = System.Drawing.Color.Black;
			this.labelDate.Location = new System.Drawing.Point(0, 20);
			this.labelDate.Name = "labelDate";
			this.labelDate.Size = new System.Drawing.Size(800, 20);
			this.labelDate.TabIndex = 20;
			this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelBuffer
			// 
			this.labelBuffer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.labelBuffer.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.labelBuffer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labelBuffer.ForeColor = System.Drawing.Color.White;
			this.labelBuffer.Location = new System.Drawing.Point(0, 0);
			this.labelBuffer.Name = "labelBuffer";
			this.labelBuffer.Size = new System.Drawing.Size(800, 20);
			this.labelBuffer.TabIndex = 19;
			this.labelBuffer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Ptr = 38;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 21;
			this.buttonOk.Visible = false;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// buttonBack
			// 
			this.buttonBack.Location = new System.Drawing.Point(0, 40);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.Ptr = 37;
			this.buttonBack.Size = new System.Drawing.Size(100, 40);
			this.buttonBack.TabIndex = 22;
			this.buttonBack.Visible = false;
			this.buttonBack.Clicked += new System.EventHandler(this.buttonBack_Clicked);
			// 
			// Spos
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.pageStart);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.headerWpos);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.numberWpos);
			this.Controls.Add(this.pageWpos);
			this.Name = "Spos";
			this.pageStart.ResumeLayout(false);
			this.pageWpos.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		private void buttonBack_Clicked(object sender, EventArgs e)
		{
			// Going back also needs permission; if it is refused, the basket stays loaded and the
			// page is unchanged.
			if (Permit.Show(this, Strings.List[225], "[" + numberWpos.Current.ToString() + "]"))
			{
				basketSpos.Basket = null;
				labelBuffer.Text = labelDate.Text = string.Empty;
				Ptr = 0;
				pageStart.BringToFront();
				if (Touch)
				{
					buttonBack.Visible = buttonOk.Visible = false;
				}
			}
		}
		private void buttonEnd_Clicked(object sender, EventArgs e)
		{
			// Cancel lets the caller tell a close without a basket apart from a confirmed one.
			DialogResult = DialogResult.Cancel;
			Close();
		}
		private void buttonOk_Clicked(object sender, EventArgs e)
		{
			if (Permit.Show(this, Strings.List[226], "[" + numberWpos.Current.ToString() + "]"))
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
		private void numberWpos_EditsEnter(object sender, EventArgs e)
		{
			long current = numberWpos.Current;
			// Zero or negative numbers are ignored silently, with no message.
			if (current <= 0)
			{
				return;
			}
			if (!Permit.Show(this, Strings.List[226], "[" + current.ToString() + "]"))
			{
				return;
			}
			Wait wait = Wait.Show(Strings.List[228]);
			// Only Number is set here; Buffer and Date are read from this object after a
			// successful host call.
			BasketSpos basketSpo = new BasketSpos()
			{
				Number = current
			};
			Errors errors = _Host.BasketSpos(basketSpo);
			wait.Hide();
			if (errors == null)
			{
				basketSpos.Basket = basketSpo;
				labelBuffer.Text = basketSpo.Buffer;
				labelDate.Text = basketSpo.Date.ToString("dd.MM.yyyy");
				Ptr = 1;
				pageWpos.BringToFront();
				if (Touch)
				{
					buttonBack.Visible = buttonOk.Visible = true;
				}
			}
			else
			{
				Message.Show(this, Strings.List[2], Strings.List[227], errors.Message);
			}
			// Close runs after Hide on both paths, so the wait box is released whether or not the
			// load failed.
			wait.Close();
		}
		protected override bool OnArrow(Keys keys)
		{
			int ptr = Ptr;
			if (ptr == 1)
			{
				basketSpos.OnArrow(keys);
			}
			return true;
		}
		protected override bool OnDelete()
		{
			int ptr = Ptr;
			if (ptr == 0)
			{
				digitsWpos.OnDelete();
				return true;
			}
			return true;
		}
		protected override bool OnDigit(char digit)
		{
			int ptr = Ptr;
			if (ptr == 0)
			{
				digitsWpos.OnDigit(digit);
				return true;
			}
			return true;
		}
		/// <summary>
		/// End closes the form only from the number page; on the basket page it is ignored.
		/// </summary>
		protected override bool OnEnd()
		{
			int ptr = Ptr;
			if (ptr == 0)
			{
				buttonEnd_Clicked(null, null);
				return true;
			}
			return true;
		}
		protected override bool OnEnter()
		{
			int ptr = Ptr;
			if (ptr == 0)
			{
				digitsWpos.OnEnter();
				return true;
			}
			if (ptr != 1)
			{
				return true;
			}
			buttonOk_Clicked(null, null);
			return true;
		}
		/// <summary>
		/// Escape cancels on page 0 and asks to go back on page 1; other Ptr values do nothing.
		/// </summary>
		protected override bool OnEscape()
		{
			int ptr = Ptr;
			if (ptr == 0)
			{
				buttonEnd_Clicked(null, null);
				return true;
			}
			if (ptr != 1)
			{
				return true;
			}
			buttonBack_Clicked(null, null);
			return true;
		}
		/// <summary>
		/// Null until a basket loads, and null again after Back; hidden from the designer's
		/// property grid.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public BasketSpos Basket
		{
			get
			{
				return basketSpos.Basket;
			}
		}
	}
}
