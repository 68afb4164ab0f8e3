/*
 * Collects a free-text comment. The constructor raises the input limits, links the on-screen
 * letter keyboard to the input, and hides the keyboard, end and back buttons unless Base.Touch is
 * set. While Ptr is 0, the key overrides pass letters, digits, space, delete and enter to the
 * keyboard. OnPaint draws each additionalInfo line followed by the current input buffer. Ending by
 * button, Enter or the input's EditsEnter sets Result to Ok, while back or Escape sets Cancel;
 * both close the form, and Comment returns the typed text.
 */
namespace Albeno.Pos.UI.Forms
{
	internal class Comments : Albeno.Pos.UI.Forms.Base
	{
		private System.Collections.Generic.IList<string> additionalInfo;
		private Albeno.Pos.UI.Forms.ThreeStateResultType result;
		private System.ComponentModel.Container components;
		private Albeno.Pos.UI.Controls.Header headerSearch;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Albeno.Pos.UI.Controls.Button buttonBack;
		private Albeno.Pos.UI.Controls.WhatInput whatSearch;
		private Albeno.Pos.UI.Controls.Results resultsSearch;
		private Albeno.Pos.UI.Controls.Letters lettersWhats;
		private System.Windows.Forms.Panel panelWhats;

		private void InitializeComponent()
		{
			this.panelWhats = new System.Windows.Forms.Panel();
			this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
			this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
			this.buttonBack = new Albeno.Pos.UI.Controls.Button();
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.headerSearch = new Albeno.Pos.UI.Controls.Header();
			this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
			this.panelWhats.SuspendLayout();
			this.SuspendLayout();
			//
			// panelWhats
			//
			this.panelWhats.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelWhats.Controls.Add(this.lettersWhats);
			this.panelWhats.Location = new System.Drawing.Point(0, 339);
			this.panelWhats.Name = "panelWhats";
			this.panelWhats.Size = new System.Drawing.Size(800, 261);
			this.panelWhats.TabIndex = 12;
			//
			// lettersWhats
			//
			this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.lettersWhats.Location = new System.Drawing.Point(10, 21);
			this.lettersWhats.Name = "lettersWhats";
			this.lettersWhats.Size = new System.Drawing.Size(780, 240);
			this.lettersWhats.TabIndex = 0;
			//
			// resultsSearch
			//
			this.resultsSearch.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.resultsSearch.Location = new System.Drawing.Point(0, 339);
			this.resultsSearch.Name = "resultsSearch";
			this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
			this.resultsSearch.Size = new System.Drawing.Size(800, 261);
			this.resultsSearch.TabIndex = 11;
			//
			// buttonBack
			//
			this.buttonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.buttonBack.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
			this.buttonBack.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonBack.Location = new System.Drawing.Point(0, 0);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
			this.buttonBack.Ptr = 37;
			this.buttonBack.Size = new System.Drawing.Size(119, 40);
			this.buttonBack.TabIndex = 8;
			this.buttonBack.Visible = false;
			this.buttonBack.Clicked += new System.EventHandler(this.buttonBack_Clicked);
			//
			// buttonEnd
			//
			this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
			this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonEnd.Location = new System.Drawing.Point(700, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
			this.buttonEnd.Ptr = 3;
			this.buttonEnd.Size = new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex = 7;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			//
			// headerSearch
			//
			this.headerSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.headerSearch.Location = new System.Drawing.Point(0, 0);
			this.headerSearch.Name = "headerSearch";
			this.headerSearch.Ptr = 589;
			this.headerSearch.Size = new System.Drawing.Size(800, 40);
			this.headerSearch.TabIndex = 1;
			//
			// whatSearch
			//
			this.whatSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.whatSearch.Location = new System.Drawing.Point(0, 40);
			this.whatSearch.MarkerLength = 0;
			this.whatSearch.MaxLength = 30;
			this.whatSearch.MinLength = 2;
			this.whatSearch.Name = "whatSearch";
			this.whatSearch.Size = new System.Drawing.Size(800, 40);
			this.whatSearch.TabIndex = 10;
			this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
			//
			// Comments
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.panelWhats);
			this.Controls.Add(this.resultsSearch);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.headerSearch);
			this.Controls.Add(this.whatSearch);
			this.Name = "Comments";
			this.panelWhats.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Y position in pixels of the first additionalInfo line; each later line sits 40 px lower,
		/// so the third is drawn at 180 + 2*40 = 260.
		/// </summary>
		private float baseLocation = 180.0F;
		public Comments(System.Collections.Generic.IList<string> additionalInfo)
		{
			InitializeComponent();
			// Adds WS_EX_COMPOSITED to the window's extended style so Windows paints the form and
			// its children double-buffered, which cuts flicker on the frequent Invalidate calls.
			int dwNewLong = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
			dwNewLong |= NativeWinAPI.WS_EX_COMPOSITED;
			NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, dwNewLong);
			// Replaces the designer's 2–30 limits, so an empty comment and up to 200 characters
			// are accepted.
			whatSearch.MaxLength = 200;
			whatSearch.MinLength = 0;
			lettersWhats.Owner = whatSearch;

			lettersWhats.Visible = true;
			buttonEnd.Visible = true;
			buttonBack.Visible = true;
			// Forwarding the input's repaints to the form keeps the buffer line drawn in OnPaint
			// in step with the text.
			whatSearch.Invalidated += new System.Windows.Forms.InvalidateEventHandler(whatSearch_Invalidated);

			if (!Base.Touch)
			{
				buttonEnd.Visible = buttonBack.Visible = lettersWhats.Visible = false;
			}
			
			this.additionalInfo = additionalInfo;
		}

		private void whatSearch_Invalidated(object sender, System.Windows.Forms.InvalidateEventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}
			this.Invalidate();
		}

		private void buttonBack_Clicked(object sender, System.EventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}
			if (Base.Touch)
			{
				buttonBack.Visible = false;
			}
			lettersWhats.OnDelete();
			whatSearch.Enabled = true;
			// Close runs after Result is set, so Result already reads Cancel once the form has
			// closed.
			result = Albeno.Pos.UI.Forms.ThreeStateResultType.Cancel;
			Close();
		}

		private void buttonEnd_Clicked(object sender, System.EventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}
			result = Albeno.Pos.UI.Forms.ThreeStateResultType.Ok;
			Close();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			if (additionalInfo != null)
			{
				int i = 0;
				// X centres the keyboard's width on the screen rather than the form; a 1024-wide
				// screen with the 780-wide keyboard gives X = 122. The Y value is not used for
				// drawing.
				System.Drawing.Point column1 = new System.Drawing.Point((System.Windows.Forms.Screen.FromControl(this).Bounds.Width - lettersWhats.Width) / 2, lettersWhats.Location.Y);
				foreach (string text in additionalInfo)
				{
					e.Graphics.DrawString(text, Albeno.Pos.UI.Graphics.Fonts.Bold18, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new System.Drawing.RectangleF(column1.X, baseLocation + i * 40, 1000, 45), Albeno.Pos.UI.Graphics.Formats.LeftEllipsisWrap);
					i++;
				}
				// This extra step leaves one blank row, so with two info lines the buffer line
				// lands at 180 + 3*40 = 300 and is shifted 80 px left.
				i++;
				e.Graphics.DrawString(Strings.List[589] + ": " + whatSearch.Buffer, Albeno.Pos.UI.Graphics.Fonts.Bold10, Albeno.Pos.UI.Graphics.Brushes.GrayDarker, new System.Drawing.RectangleF(column1.X - 80, baseLocation + i * 40, 1000, 45), Albeno.Pos.UI.Graphics.Formats.LeftEllipsisWrap);
			}
		}

		protected override bool OnArrow(System.Windows.Forms.Keys keys)
		{
			// Arrow keys go to the results list only when Ptr is 1; like every handler here, this
			// one returns true in either case.
			if (Ptr == 1)
			{
				resultsSearch.OnArrow(keys);
			}
			return true;
		}

		protected override bool OnBoard()
		{
			lettersWhats.OnBoard();
			return true;
		}

		protected override bool OnDelete()
		{
			// At Ptr 0, Delete edits the text; otherwise it acts as the back button, and only if
			// that button is enabled.
			if (Ptr == 0)
			{
				lettersWhats.OnDelete();
				this.Invalidate();
			}
			else if (buttonBack.Enabled)
			{
				buttonBack_Clicked(null, null);
			}
			return true;
		}

		protected override bool OnDigit(char digit)
		{
			if (Ptr == 0)
			{
				lettersWhats.OnDigit(digit);
				this.Invalidate();
			}
			return true;
		}

		protected override bool OnEnter()
		{
			if (Ptr == 0)
			{
				// Enter is passed to the keyboard before the form ends with Ok.
				lettersWhats.OnEnter();
				buttonEnd_Clicked(null, null);
			}
			return true;
		}

		protected override bool OnEscape()
		{
			if (Ptr == 0)
			{
				buttonBack_Clicked(null, null);
			}
			return true;
		}

		protected override bool OnLetter(char letter)
		{
			if (Ptr == 0)
			{
				lettersWhats.OnLetter(letter);
				this.Invalidate();
			}
			return true;
		}

		protected override bool OnSpace()
		{
			if (Ptr == 0)
			{
				lettersWhats.OnSpace();
			}
			return true;
		}

		public string Comment
		{
			get
			{
				return whatSearch.Buffer;
			}
		}

		public Albeno.Pos.UI.Forms.ThreeStateResultType Result
		{
			get
			{
				return result;
			}
		}

		/// <summary>
		/// The input's own enter event also ends the form with Ok.
		/// </summary>
		private void whatSearch_EditsEnter(object sender, System.EventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}
			buttonEnd_Clicked(null, null);
		}
	}
}
