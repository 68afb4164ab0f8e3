/*
 * Shows a password prompt for one numbered right and checks the entry through host.Rights, keeping
 * the number it returns in Result when the check passes. The constructor links the on-screen digit
 * pad to the masked password field, and hides the pad and the end button on non-touch setups.
 * Hardware key handlers forward digits, delete, decimal and enter into that same pad. Enter in the
 * field runs the check: a failure shows the error and keeps the form open, while Escape or the end
 * button closes it with Result untouched. ValidateRightsSCO runs the same check without a form and
 * returns the outcome as a string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Asks for the password that grants a right.
	/// </summary>
	class Rights : Base
	{
		/// <summary>
		/// Right codes passed to host.Rights as its right argument. The numbers are neither
		/// contiguous nor ordered by name, so check a new code's number against every one listed
		/// here.
		/// </summary>
		public const int RightBack = 7;
		public const int RightBackSplit = 17;
		public const int RightBasketPartner = 20;
		public const int RightCards = 16;
		public const int RightCardsBuffer = 21;
		public const int RightCardsManual = 22;
		public const int RightDelete = 4;
		public const int RightDeleteLast = 1;
		public const int RightDeposit = 13;
		public const int RightDrawer = 14;
		public const int RightHolds = 6;
		public const int RightOff = 15;
		public const int RightReports = 12;
		public const int RightTime = 19;
		public const int RightViewDeposit = 23;
		public const int RightZero = 18;
		public const int RightLocal = 24;
		public const int RightViewAllInvoices = 25;
		public const int RightForcedDiscountItems = 26;
		public const int RightRevertStatusVoucherOnLine = 27;
		public const int RightBonitetOffLine = 28;
		public const int RightPosTransactionVoidLast = 29;
		public const int RightCheckoutScaleDifferenceAllowOriginalCount = 30;
		public const int RightOnSearchItemConditionedBy8747 = 31;
		public const int RightOnPrintJournalcopy = 32;
		public const int RightOnPrintPosTransactionAndCloseDayCopy = 33;
		public const int CardsInsert_ShowInfo = 34;

		private readonly Host host;
		private int result;
		private readonly int right;

		private Controls.Button buttonEnd;
		private TextInput textInputRights;
		private Digits digitsRights;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host"></param>
		/// <param name="right"></param>
		/// <param name="name"></param>
		public Rights(Host host, int right, string name)
		{
			InitializeComponent();
			// Caps the password length at 15, using the RightOff value as the number.
			textInputRights.MaximalLength = RightOff;
			this.host = host;

			this.right = right;

			// Without touch input the end button and digit pad are hidden. The pad can also be
			// hidden on its own below when the host turns off the touch authorization screen.
			if (!Base.Touch)
			{
				this.buttonEnd.Visible = this.digitsRights.Visible = false; 
			}

			this.textInputRights.Message = name;

			// Routes pad presses into the password field; the key overrides below depend on this
			// link.
			this.digitsRights.Owner = textInputRights;

			if (!host.ShowAuthorizationTouchScreen())
			{
				this.digitsRights.Visible = false;
			}

		}

		/// <summary>
		/// Checks a right without any UI. It returns "#1" at once, skipping host.Rights, when the
		/// DisableFiscalOnTimesMethod flag is on and the right is RightTime. Otherwise it returns
		/// "#" plus the number host.Rights wrote (for example, 5 gives "#5"), or the error message
		/// text as is when an error is reported.
		/// </summary>
		public static string ValidateRightsSCO(Host host, int right, string name, string buffer)
		{

			if (host.StaticItems.GetBoolean(StaticItemType.DisableFiscalOnTimesMethod) && right == RightTime)
			{
				return "#1";
			}

			int result = 0;
			string validResult = string.Empty;

			Errors error = host.Rights(right, buffer, ref result);

			if (error != null)
			{
				validResult = error.Message;
			}
			else
			{
				validResult = "#" + result;
			}

			return validResult;
		}

		#region Properties

		/// <summary>
		/// Holds 0 unless a caller sets it or a password check passes, so a form closed by Escape
		/// or the end button reads 0 unless it was preset.
		/// </summary>
		public int Result
		{
			set
			{
				this.result = value;
			}
			get
			{
				return result;
			}
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.textInputRights = new Albeno.Pos.UI.Controls.TextInput();
			this.digitsRights = new Albeno.Pos.UI.Controls.Digits();
			this.SuspendLayout();
			// 
			// buttonEnd
			// 
			this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonEnd.Location = new System.Drawing.Point(350, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex = 8;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// textInputRights
			// 
			this.textInputRights.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.textInputRights.Location = new System.Drawing.Point(160, 180);
			this.textInputRights.Masked = true;
			this.textInputRights.Name = "textInputRights";
			this.textInputRights.Size = new System.Drawing.Size(480, 140);
			this.textInputRights.TabIndex = 9;
			this.textInputRights.EditsEnter += new System.EventHandler(this.passwordRights_EditsEnter);
			// 
			// digitsRights
			// 
			this.digitsRights.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.digitsRights.Location = new System.Drawing.Point(280, 360);
			this.digitsRights.Name = "digitsRights";
			this.digitsRights.Size = new System.Drawing.Size(240, 240);
			this.digitsRights.TabIndex = 10;
			// 
			// Rights
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.digitsRights);
			this.Controls.Add(this.textInputRights);
			this.Controls.Add(this.buttonEnd);
			this.Name = "Rights";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods

		#region On Events

		/// <summary>
		/// buttonEnd_Clicked
		/// </summary>
		void buttonEnd_Clicked(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// passwordRights_EditsEnter
		/// </summary>
		void passwordRights_EditsEnter(object sender, EventArgs e)
		{
			// The host result goes into a local first, so the field changes only after a
			// successful check.
			int result = 0;
			Wait wait = Wait.Show(Strings.List[33], this.textInputRights.Location);
			Errors error = host.Rights(right, this.textInputRights.Buffer, ref result);
			wait.Close();
			if (error != null)
			{
				// On failure the form stays open, so the user can enter the password again.
				Message.Show(this, Strings.List[2], Strings.List[34], error.Message, this.textInputRights.Location);
				return;
			}
			this.result = result;
			Close();
		}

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

		/// <summary>
		/// OnBuffer, is called when a packet is out.
		/// </summary>
		/// <param name="buffer"></param>
		public override void OnBuffer(string buffer)
		{
			this.digitsRights.OnPacket(buffer);
		}

		/// <summary>
		/// OnDecimal
		/// </summary>
		/// <returns></returns>
		protected override bool OnDecimal()
		{
			this.digitsRights.OnDecimal();
			return true;
		}

		/// <summary>
		/// OnDelete
		/// </summary>
		/// <returns></returns>
		protected override bool OnDelete()
		{
			this.digitsRights.OnDelete();
			return true;
		}

		/// <summary>
		/// OnDigit
		/// </summary>
		/// <returns></returns>
		protected override bool OnDigit(char digit)
		{
			this.digitsRights.OnDigit(digit);
			return true;
		}

		/// <summary>
		/// OnEnter
		/// </summary>
		/// <returns></returns>
		protected override bool OnEnter()
		{
			this.digitsRights.OnEnter();
			return true;
		}

		/// <summary>
		/// OnEscape
		/// </summary>
		/// <returns></returns>
		protected override bool OnEscape()
		{
			// Escape takes the same path as the end button and closes the form without running the
			// check.
			buttonEnd_Clicked(null, null);
			return true;
		}

		#endregion

		#endregion
	}
}
