/*
 * Lets the user type a positive number, asks the host to load the matching basket, shows it on a
 * second page and closes with OK only after a confirmation. Ptr is 0 while the start page with the
 * number entry is shown and 1 once a basket is shown. The keyboard overrides read Ptr to decide
 * whether a key edits the number, scrolls the basket, confirms, goes back or closes. Loading,
 * confirming and going back each first pass through Permit.Show. After an OK close, the caller
 * reads the loaded basket from Basket.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
	internal class Wpos : Base
	{
		/// <summary>
		/// Only used to load the basket when the number is entered.
		/// </summary>
		public Host _Host;
		/// <summary>
		/// Optional; it goes into the host request and prefixes the text of every confirmation
		/// prompt.
		/// </summary>
		public string DocumentId;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Albeno.Pos.UI.Controls.Header headerWpos;
		private Albeno.Pos.UI.Controls.Number numberWpos;
		private Panel pageStart;
		private Panel pageWpos;
		private Digits digitsWpos;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Label labelDate;
		private BasketsWpos basketWpos;
		private Albeno.Pos.UI.Controls.Button buttonBack;
		private Label labelBuffer;
		private System.ComponentModel.Container components;
		
		public Wpos(Host host)
		{
			this.InitializeComponent();
			this._Host = host;
			// Links the on-screen keypad to the number field it edits.
			this.digitsWpos.Owner = this.numberWpos;
			// Without touch the on-screen buttons are hidden, and the End, Enter and Escape keys
			// do the same work through the overrides below.
			if (!Albeno.Pos.UI.Forms.Base.Touch)
			{
				this.buttonEnd.Visible = this.buttonOk.Visible = this.digitsWpos.Visible = false;
			}
		}
		
		private void InitializeComponent()
		{
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.headerWpos = new Albeno.Pos.UI.Controls.Header();
			this.numberWpos = new Albeno.Pos.UI.Controls.Number();
			this.pageStart = new Panel();
			this.digitsWpos = new Digits();
			this.pageWpos = new Panel();
			this.basketWpos = new BasketsWpos();
			this.labelDate = new Label();
			this.labelBuffer = new Label();
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.buttonBack = new Albeno.Pos.UI.Controls.Button();
			this.pageStart.SuspendLayout();
			this.pageWpos.SuspendLayout();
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
			this.headerWpos.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.headerWpos.Location = new System.Drawing.Point(0, 0);
			this.headerWpos.Name = "headerWpos";
			this.headerWpos.Ptr = 224;
			this.headerWpos.Size = new System.Drawing.Size(800, 40);
			this.headerWpos.TabIndex = 16;
			// 
			// numberWpos
			// 
			this.numberWpos.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.numberWpos.Location = new System.Drawing.Point(0, 40);
			this.numberWpos.Name = "numberWpos";
			this.numberWpos.Size = new System.Drawing.Size(800, 40);
			this.numberWpos.TabIndex = 18;
			this.numberWpos.EditsEnter += new System.EventHandler(this.numberWpos_EditsEnter);
			// 
			// pageStart
			// 
			this.pageStart.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.pageStart.Controls.Add(this.digitsWpos);
			this.pageStart.Location = new System.Drawing.Point(0, 80);
			this.pageStart.Name = "pageStart";
			this.pageStart.Size = new System.Drawing.Size(800, 520);
			this.pageStart.TabIndex = 19;
			// 
			// digitsWpos
			// 
			this.digitsWpos.Anchor = AnchorStyles.Bottom;
			this.digitsWpos.Location = new System.Drawing.Point(280, 280);
			this.digitsWpos.Name = "digitsWpos";
			this.digitsWpos.Size = new System.Drawing.Size(240, 240);
			this.digitsWpos.TabIndex = 12;
			// 
			// pageWpos
			// 
			this.pageWpos.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.pageWpos.Controls.Add(this.basketWpos);
			this.pageWpos.Controls.Add(this.labelDate);
			this.pageWpos.Controls.Add(this.labelBuffer);
			this.pageWpos.Location = new System.Drawing.Point(0, 80);
			this.pageWpos.Name = "pageWpos";
			this.pageWpos.Size = new System.Drawing.Size(800, 520);
			this.pageWpos.TabIndex = 20;
			// 
			// basketWpos
			// 
			this.basketWpos.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.basketWpos.Location = new System.Drawing.Point(0, 40);
			this.basketWpos.Name = "basketWpos";
			this.basketWpos.Size = new System.Drawing.Size(800, 480);
			this.basketWpos.TabIndex = 21;
			// 
			// labelDate
			// 
			this.labelDate.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.labelDate.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.labelDate.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
			this.labelDate.ForeColor = System.Drawing.Color.Black;
			this.labelDate.Location = new System.Drawing.Point(0, 20);
			this.labelDate.Name = "labelDate";
			this.labelDate.Size = new System.Drawing.Size(800, 20);
			this.labelDate.TabIndex = 20;
			this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelBuffer
			// 
			this.labelBuffer.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.labelBuffer.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.labelBuffer.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
			this.labelBuffer.ForeColor = System.Drawing.Color.White;
			this.labelBuffer.Location = new System.Drawing.Point(0, 0);
			this.labelBuffer.Name = "labelBuffer";
			this.labelBuffer.Size = new System.Drawing.Size(800, 20);
			this.labelBuffer.TabIndex = 19;
			this.labelBuffer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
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
			// Wpos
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
			this.Name = "Wpos";
			this.pageStart.ResumeLayout(false);
			this.pageWpos.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Goes back only if confirmed. The prompt reads "[A1 42]" for DocumentId "A1" and number
		/// 42, or "[42]" when DocumentId is null. It drops the basket and clears both labels, so a
		/// later OK close would return a null Basket.
		/// </summary>
		private void buttonBack_Clicked(object sender, System.EventArgs e)
		{
			if (Permit.Show(this, Strings.List[225],"["+(this.DocumentId != null?(this.DocumentId + " "):string.Empty)+ this.numberWpos.Current.ToString() + "]"))
			{
				this.basketWpos.Basket = null;
				this.labelBuffer.Text = this.labelDate.Text = string.Empty;
				this.Ptr = 0;
				this.pageStart.BringToFront();
				if (Albeno.Pos.UI.Forms.Base.Touch)
				{
					this.buttonBack.Visible = this.buttonOk.Visible = false;
				}
			}
		}
		
		private void buttonEnd_Clicked(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		
		private void buttonOk_Clicked(object sender, System.EventArgs e)
		{
			if (Permit.Show(this, Strings.List[226],"["+(this.DocumentId != null?(this.DocumentId + " "):string.Empty)+this.numberWpos.Current.ToString() + "]"))
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		
		/// <summary>
		/// Zero or negative numbers are ignored without a message. The wait window is hidden before
		/// the result is handled, so it cannot cover the error message, and it is closed on both
		/// paths. On failure the form stays on the start page with Ptr 0.
		/// </summary>
		private void numberWpos_EditsEnter(object sender, System.EventArgs e)
		{
			long current;
			if ((current = this.numberWpos.Current) > 0L && Permit.Show(this, Strings.List[226], "["+(this.DocumentId != null?(this.DocumentId + " "):string.Empty)+current.ToString() + "]"))
			{
				Albeno.Pos.UI.Forms.Wait wait = Albeno.Pos.UI.Forms.Wait.Show(Strings.List[228]);
				BasketWpos basketWpos = new BasketWpos();
				basketWpos.Number = current;
				basketWpos.DocumentId = this.DocumentId;
				Errors errors = this._Host.BasketWpos(basketWpos);
				wait.Hide();
				if (errors == null)
				{
					this.basketWpos.Basket = basketWpos;
					this.labelBuffer.Text = basketWpos.Buffer;
					this.labelDate.Text = basketWpos.Date.ToString("dd.MM.yyyy");
					this.Ptr = 1;
					this.pageWpos.BringToFront();
					if (Albeno.Pos.UI.Forms.Base.Touch)
					{
						this.buttonBack.Visible = this.buttonOk.Visible = true;
					}
				}
				else
				{
					Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[2], Strings.List[227], errors.Message);
				}
				wait.Close();
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Arrows reach the basket list only on page 1. Returning true on every path marks the key
		/// as handled.
		/// </summary>
		protected override bool OnArrow(Keys keys)
		{
			int ptr;
			if ((ptr = this.Ptr) != 0)
			{
				if (ptr == 1)
				{
					this.basketWpos.OnArrow(keys);
				}
			}
			return true;
		}
		
		/// <summary>
		/// Deleting a digit is possible only on the start page; on the basket page the key is
		/// swallowed.
		/// </summary>
		protected override bool OnDelete()
		{
			int ptr;
			if ((ptr = this.Ptr) != 0)
			{
				return true;
			}
			this.digitsWpos.OnDelete();
			return true;
		}
		
		/// <summary>
		/// Digits are taken only on the start page; on the basket page they are swallowed.
		/// </summary>
		protected override bool OnDigit(char digit)
		{
			int ptr;
			if ((ptr = this.Ptr) != 0)
			{
				return true;
			}
			this.digitsWpos.OnDigit(digit);
			return true;
		}
		
		/// <summary>
		/// End closes the form only from the start page.
		/// </summary>
		protected override bool OnEnd()
		{
			int ptr;
			if ((ptr = this.Ptr) != 0)
			{
				return true;
			}
			this.buttonEnd_Clicked(null, null);
			return true;
		}
		
		/// <summary>
		/// On the start page Enter goes to the keypad; on the basket page it runs the same
		/// confirmed OK as the button.
		/// </summary>
		protected override bool OnEnter()
		{
			int ptr;
			if ((ptr = this.Ptr) != 0)
			{
				if (ptr == 1)
				{
					this.buttonOk_Clicked(null, null);
				}
			}
			else
			{
				this.digitsWpos.OnEnter();
			}
			return true;
		}
		
		/// <summary>
		/// Escape on the basket page returns to the start page; on the start page it cancels and
		/// closes the form.
		/// </summary>
		protected override bool OnEscape()
		{
			int ptr;
			if ((ptr = this.Ptr) != 0)
			{
				if (ptr == 1)
				{
					this.buttonBack_Clicked(null, null);
				}
			}
			else
			{
				this.buttonEnd_Clicked(null, null);
			}
			return true;
		}
		
		/// <summary>
		/// Null until a load succeeds and again after going back; hidden from the designer's
		/// property grid.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public BasketWpos Basket
		{
			get
			{
				return this.basketWpos.Basket;
			}
		}
	}
}
