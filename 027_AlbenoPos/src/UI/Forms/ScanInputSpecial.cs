/*
 * Collects a scanned or typed code in a search field. On OK it hands the code back through Buffer;
 * on Cancel it clears Buffer. Keys reach a hidden letters control that owns the search field, but
 * only while Ptr is 0. Special characters pass only if they appear in the supplied Specials list.
 * Enter in a non-empty field, or Alt+F7, copies the field into Buffer; Escape, the end button or
 * Alt+F8 cancel.
 */
using System.Windows.Forms;
using System;
using Albeno.Pos.UI.Controls;
using System.Drawing;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Reads a scanned or typed code.
	/// </summary>
	internal class ScanInputSpecial : Base
	{
		private string buffer = string.Empty;

		private Albeno.Pos.UI.Controls.Letters lettersWhats;
		private Albeno.Pos.UI.Controls.WhatInput whatSearch;
		private Label labelHeader;
		private readonly IPromptOnSpecialList promptOnSpecial;
		private System.ComponentModel.IContainer components = null;
		private Controls.Button buttonEnd;
		private Controls.Button buttonSelect;

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="promptOnSpecial">The source
		/// of the specials.</param>
		/// <param name="header">The header text.</param>
		public ScanInputSpecial(IPromptOnSpecialList promptOnSpecial, string header)
			:this(promptOnSpecial)
		{
			if (!string.IsNullOrEmpty(header))
			{
				this.labelHeader.Text = header;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="promptOnSpecial">The source
		/// of the specials.</param>
		public ScanInputSpecial(IPromptOnSpecialList promptOnSpecial)
		{
			InitializeComponent();

			// Adds WS_EX_COMPOSITED to the window's extended style, so Windows paints the form and
			// its children double-buffered. Reading Handle here creates the window handle early.
			int extendedStyles = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
			extendedStyles |= NativeWinAPI.WS_EX_COMPOSITED;
			NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, extendedStyles);

			// Even while hidden, the letters control still passes keyboard input into whatSearch.
			this.lettersWhats.Visible = false;
			this.lettersWhats.Owner = this.whatSearch;
			// Replaces the designer limits of 2 and 30 characters, so these lines must come after
			// InitializeComponent.
			this.whatSearch.MinLength = 0;
			this.whatSearch.MaxLength = 500;
			this.promptOnSpecial = promptOnSpecial;
			this.AllowLetterLowerCase = true;
		}
		#endregion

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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.buttonSelect = new Albeno.Pos.UI.Controls.Button();
			this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
			this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
			this.labelHeader = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonEnd
			// 
			this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
			this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonEnd.Location = new System.Drawing.Point(278, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonEnd.Ptr = 632;
			this.buttonEnd.Size = new System.Drawing.Size(240, 40);
			this.buttonEnd.TabIndex = 8;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// buttonSelect
			// 
			this.buttonSelect.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonSelect.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonSelect.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonSelect.ButtonKeysArgs = System.Windows.Forms.Keys.None;
			this.buttonSelect.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonSelect.Location = new System.Drawing.Point(160, 0);
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonSelect.Ptr = 39;
			this.buttonSelect.Size = new System.Drawing.Size(239, 40);
			this.buttonSelect.TabIndex = 12;
			this.buttonSelect.Visible = false;
			this.buttonSelect.Clicked += new System.EventHandler(this.buttonSelect_Clicked);
			// 
			// lettersWhats
			// 
			this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.lettersWhats.Location = new System.Drawing.Point(10, 360);
			this.lettersWhats.Name = "lettersWhats";
			this.lettersWhats.Size = new System.Drawing.Size(780, 240);
			this.lettersWhats.TabIndex = 14;
			// 
			// whatSearch
			// 
			this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.whatSearch.Location = new System.Drawing.Point(1, 96);
			this.whatSearch.MarkerLength = 0;
			this.whatSearch.MaxLength = 30;
			this.whatSearch.MinLength = 2;
			this.whatSearch.Name = "whatSearch";
			this.whatSearch.Size = new System.Drawing.Size(798, 40);
			this.whatSearch.TabIndex = 15;
			this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
			// 
			// labelHeader
			// 
			this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelHeader.BackColor = System.Drawing.Color.FromArgb(75, 60, 60);
			this.labelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelHeader.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelHeader.ForeColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.labelHeader.Location = new System.Drawing.Point(1, 56);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(798, 39);
			this.labelHeader.TabIndex = 16;
			this.labelHeader.Text = "Skenirajte kod";
			this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ScanInputSpecial
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.labelHeader);
			this.Controls.Add(this.whatSearch);
			this.Controls.Add(this.lettersWhats);
			this.Controls.Add(this.buttonSelect);
			this.Controls.Add(this.buttonEnd);
			this.Name = "ScanInputSpecial";
			this.Text = "TextBoxInputSpecial";
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods

		#region On KeyPress Events

		/// <summary>
		/// OnDigit
		/// </summary>
		/// <param name="digit"></param>
		/// <returns></returns>
		protected override bool OnDigit(char digit)
		{
			// Every key handler checks Ptr. When Ptr is not 0, keys are consumed without reaching
			// the search field.
			if (this.Ptr == 0)
			{
				this.lettersWhats.OnDigit(digit);
			}
			return true;
		}

		/// <summary>
		/// OnEnter
		/// </summary>
		/// <returns></returns>
		protected override bool OnEnter()
		{
			if (this.Ptr == 0)
			{
				this.lettersWhats.OnEnter();
			}
			return true;
		}

		/// <summary>
		/// OnEscape
		/// </summary>
		/// <returns></returns>
		protected override bool OnEscape()
		{
			if (this.Ptr == 0)
			{
				buttonEnd_Clicked(null, null);
			}
			return true;
		}

		/// <summary>
		/// OnLetter
		/// </summary>
		/// <param name="letter"></param>
		/// <returns></returns>
		protected override bool OnLetter(char letter)
		{
			if (this.Ptr == 0)
			{
				this.lettersWhats.OnLetter(letter);
			}
			return true;
		}

		/// <summary>
		/// OnSpace
		/// </summary>
		/// <returns></returns>
		protected override bool OnSpace()
		{
			if (this.Ptr == 0)
			{
				this.lettersWhats.OnSpace();
			}
			return true;
		}

		/// <summary>
		/// OnSpecial
		/// </summary>
		/// <returns></returns>
		protected override bool OnSpecial(char character)
		{
			// A special character is forwarded as a one-character packet only if it is listed in
			// Specials. Other characters are dropped but still reported as handled.
			if (this.Ptr == 0 && IsSpecialCharAllowed(character))
			{
				this.lettersWhats.OnPacket(character.ToString());
			}
			return true;
		}

		private bool IsSpecialCharAllowed(char character)
		{
			// Linear scan of Specials; an empty list allows no special characters.
			foreach (char c in promptOnSpecial.Specials)
			{
				if (character == c)
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		/// <summary>
		/// OnAlt
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		protected override bool OnAlt(Keys keys)
		{
			Keys value = keys;

			// F7 selects and F8 cancels; any other key is reported as handled with no action.
			switch (value)
			{
				case Keys.F7:
					OnSelect();
					break;
				case Keys.F8:
					this.OnClose();
					break;
			}
			return true;
		}

		/// <summary>
		/// buttonEnd_Clicked
		/// </summary>
		private void buttonEnd_Clicked(object sender, System.EventArgs e)
		{
			// Confirmation is asked only when Buffer already holds text, and declining keeps the
			// form open. An empty Buffer cancels at once.
			if (buffer.Length > 0 && !Permit.Show(this, "Odustajete od opcije učitavanja.", "Da li ste sigurni?"))
			{
				return;
			}

			this.OnClose();
		}

		/// <summary>
		/// buttonSelect_Clicked
		/// </summary>
		private void buttonSelect_Clicked(object sender, EventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}
			OnSelect();
		}

		/// <summary>
		/// OnClose
		/// </summary>
		private void OnClose()
		{
			if (this.DesignMode)
			{
				return;
			}
			// Clearing Buffer stops a cancelled dialog from returning an earlier selection. When
			// the form is shown with ShowDialog, setting DialogResult also closes it.
			this.buffer = string.Empty;
			this.DialogResult = DialogResult.Cancel;

		}

		/// <summary>
		/// OnSelect
		/// </summary>
		private void OnSelect()
		{
			// The field is copied as is, even when empty, because this path does not check the
			// length.
			this.buffer = whatSearch.Buffer;
			this.DialogResult = DialogResult.OK;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Buffer
		/// </summary>
		public string Buffer
		{
			get
			{
				return this.buffer;
			}
		}

		/// <summary>
		/// whatSearch_EditsEnter
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void whatSearch_EditsEnter(object sender, EventArgs e)
		{
			// Enter on an empty field does nothing; with MinLength 0, this is the only length
			// check.
			if (whatSearch.Buffer.Length > 0)
			{
				OnSelect();
				this.Close();
			}

		}
		#endregion

	}
}
