/*
 * Lets the user find and pick a partner, or finish the dialog by other routes. The form has two
 * phases tracked in `Ptr`. At 0 a search text is typed on the `Letters` keyboard. At 1 the host
 * search results are listed and one can be accepted. `whatSearch_EditsEnter` moves from phase 0 to
 * 1, and Back reverses it. Key overrides route input according to the current phase. A partner can
 * also come from reading an internal card through `host.Carder`. When `hasInvoiceNoButton` is set,
 * a pro-forma invoice number can be entered instead. The caller reads `ResultStatus`, `Result` and
 * `InvoiceProFormaNo` after the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Albeno.Pos.Hosts;
using Result = Albeno.Pos.Search.Result;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.CardsServer;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Pregled i odabir partnera.
	/// </summary>
	internal partial class Partners: Base
	{
		private readonly Master owner;
		private readonly bool otherEnabled;
		private readonly Host host;
		private ResultStatusType resultStatus;
		private Result result;
		private Header headerSearch;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Albeno.Pos.UI.Controls.Button buttonInternalCard;
		private Albeno.Pos.UI.Controls.Button buttonBack, buttonOk, buttonOther;
		private What whatSearch;
		private Results resultsSearch;
		private Letters lettersWhats;
		private Panel panelWhats;
		private Albeno.Pos.UI.Controls.Button buttonInvoiceNo;
		/// <summary>
		/// `buttonInvoiceNo` is created only when this is true and is null otherwise. Every use of
		/// the button checks this flag first.
		/// </summary>
		private bool hasInvoiceNoButton = false;
		/// <summary>
		/// Passed to `host.Partners` so that the search is narrowed when the VAT filter is
		/// requested.
		/// </summary>
		private bool filterVat = false;
		private long invoiceproFormaNo;
		private System.ComponentModel.Container components = null;

        /// <param name="otherEnabled">Whether the buy partner selection dialog should be shown.</param>
		public Partners(Host host, Master owner, bool otherEnabled,PartnersProxyFilter partnersProxyFilter): this(host, owner, otherEnabled)
		{
			// Chains to the three-argument constructor, then only adds the filter flag.
			if (partnersProxyFilter == PartnersProxyFilter.FilterVat) filterVat = true;
		}

        /// <param name="otherEnabled">Whether the buy partner selection dialog should be shown.</param>
		public Partners(Host host, Master owner, bool otherEnabled)
		{
			InitializeComponent();
			this.host = host;
			this.owner = owner;
			this.otherEnabled = otherEnabled;
			this.lettersWhats.Owner = this.whatSearch;
			this.buttonInternalCard.Visible = (host.User.Point.StaticItems.GetBoolean(StaticItemType.PartnerSearchByInternalCard) && host.Carder != null);
			if (!Touch)
			{
				this.buttonEnd.Visible = this.lettersWhats.Visible = false;
				this.buttonInternalCard.Visible = false;
			}
			// Closing by any path that does not set a status reports Cancel.
			this.resultStatus = ResultStatusType.Cancel;
		}

		/// <param name="otherEnabled">Whether the buy partner selection dialog should be shown.</param>
		public Partners(Host host, Master owner, bool otherEnabled,bool hasInvoiceButton)
		{
			hasInvoiceNoButton = hasInvoiceButton;
			// `InitCustom` runs before `InitializeComponent`, so the invoice button is the first
			// control added to the form.
			if (hasInvoiceNoButton)
			{
				InitCustom();
			}
			InitializeComponent();
			this.host = host;
			this.owner = owner;
			this.otherEnabled = otherEnabled;
			this.lettersWhats.Owner = this.whatSearch;
			this.buttonInternalCard.Visible = (host.User.Point.StaticItems.GetBoolean(StaticItemType.PartnerSearchByInternalCard) && host.Carder != null);
			if (!Touch)
			{
				this.buttonEnd.Visible = this.lettersWhats.Visible = false;
				this.buttonInternalCard.Visible = false;
			}
			this.resultStatus = ResultStatusType.Cancel;
		}

		private void InitCustom()
		{
			this.buttonInvoiceNo = new Albeno.Pos.UI.Controls.Button();

			this.buttonInvoiceNo.BackColor = System.Drawing.Color.FromArgb(((int) (((byte)(255)))), ((int) (((byte)(198)))), ((int) (((byte)(107)))));
			this.buttonInvoiceNo.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte)(138)))), ((int) (((byte)(136)))), ((int) (((byte)(130)))));
			this.buttonInvoiceNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonInvoiceNo.Location = new System.Drawing.Point(0, 40);
			this.buttonInvoiceNo.Name = "buttonInvoiceNo";
			this.buttonInvoiceNo.PressedColor = System.Drawing.Color.White;
			this.buttonInvoiceNo.Ptr = 596;
			this.buttonInvoiceNo.Size = new System.Drawing.Size(100, 40);
			this.buttonInvoiceNo.TabIndex = 14;
			this.buttonInvoiceNo.BringToFront();
			this.buttonInvoiceNo.Clicked += new System.EventHandler(buttonInvoiceNo_Clicked);
			this.Controls.Add(this.buttonInvoiceNo);
		}

		public ResultStatusType ResultStatus
		{
			get { return this.resultStatus; }
		}

		/// <summary>
		/// Odabrani rezultat.
		/// </summary>
		public Result Result
		{
			get { return this.result; }
			set { this.result = value; }
		}

		/// <summary>
		/// Back button.
		/// </summary>
		private void buttonBack_Clicked(object sender, EventArgs e)
		{
			// Returns to phase 0. It deletes through `lettersWhats`, re-enables search input, and
			// clears and nulls the result list so that `ChooseResult` fails until a new search
			// runs.
			if (Touch)
				this.buttonBack.Visible = this.buttonOk.Visible = false;
			this.lettersWhats.OnDelete();
			this.whatSearch.Enabled = true;
			this.buttonInternalCard.Enabled = true;
			if (hasInvoiceNoButton)
			{
				buttonInvoiceNo.Visible = true;
			}
			Ptr = 0;
			this.panelWhats.BringToFront();
			resultsSearch.List.Clear();
			resultsSearch.List = null;
		}

		/// <summary>
		/// End button.
		/// </summary>
		private void buttonEnd_Clicked(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// OK button.
		/// </summary>
		private void buttonOk_Clicked(object sender, EventArgs e)
		{
			// If no row can be chosen, the form stays open and the status stays unchanged.
			if (!ChooseResult()) return;
			this.resultStatus = ResultStatusType.AcceptDefault;
			Close();
		}

		/// <summary>
		/// Other button.
		/// </summary>
		private void buttonOther_Clicked(object sender, EventArgs e)
		{
			if (!ChooseResult()) return;
			this.resultStatus = ResultStatusType.AcceptOther;
			Close();
		}

		private bool ChooseResult()
		{
			// Returns false when no search has filled the list, or when the current row is null;
			// only on success is `result` overwritten.
			if (this.resultsSearch.List == null) return false;
			Result result = this.resultsSearch.List[this.resultsSearch.Current];
			if (result == null) return false;
			this.result = result;
			return true;
		}

		/// <summary>
		/// Enters event od search what.
		/// </summary>
		private void whatSearch_EditsEnter(object sender, EventArgs e)
		{
			// The search text comes from the `What` control's buffer, and `host.Partners` fills
			// `helperSearch.Results`.
			Albeno.Pos.Search helperSearch = new Albeno.Pos.Search(this.whatSearch.Buffer);
			Wait waitSearch = Wait.Show(Strings.List[68]);
			Errors errors = host.Partners(helperSearch,filterVat);
			waitSearch.Hide();
			// On error the form stays in phase 0, so the text can be edited and searched again.
			if (errors != null)
				Message.Show(this, Strings.List[2], Strings.List[69], errors.Message);
			else
			{
				this.resultsSearch.List = helperSearch.Results;
				if (Touch)
				{
					this.buttonBack.Visible = this.buttonOk.Visible = true;
					if (otherEnabled)
						this.buttonOther.Visible = true;
				}
				this.whatSearch.Enabled = false;
				this.buttonInternalCard.Enabled = false;
				if (hasInvoiceNoButton)
				{
					buttonInvoiceNo.Visible = false;
				}
				// From here the key overrides send arrows to the result list, and Enter or Escape
				// to OK or Back.
				Ptr = 1;
				this.panelWhats.SendToBack();
			}
			// The wait window is hidden before the outcome is shown and closed here on both paths.
			waitSearch.Close();
		}

		/// <summary>
		/// Enters event of search by internal identification.
		/// </summary>
		private void buttonInternalCard_Clicked(object sender, EventArgs e)
		{
			// The owner's buffer is detached while a card is read, and each return path below
			// reattaches it.
			this.owner.Buffer = null;
			Form dialog;
			Guid cardId = Guid.Empty;
			string alterTrack = null;
			bool manual = false;
			// True only when the user has the right and its stored value is true.
			bool bufferRight = this.host.User.Rights.Contains(Rights.RightCardsBuffer) && (bool)this.host.User.Rights[Rights.RightCardsBuffer];
			// The alternative reader returns track text and a manual flag and leaves `cardId`
			// empty. The other reader returns a card id and leaves `alterTrack` null.
			if (this.host.Carder.Alter)
			{
				dialog = CardsAlter.Show(this.owner, this.host, Touch);
				alterTrack = ((CardsAlter)dialog).Buffer;
				manual = ((CardsAlter)dialog).Manual;
			}
			else
			{
				dialog = Cards.Show(this.owner);
				cardId = ((Cards)dialog).Card;
			}
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting internal card, track = {0}, alterTrack = {1}, manual = {2}, bufferRight = {3}", 
                    new object[] { cardId, alterTrack, manual, bufferRight });
            }
			if (dialog.DialogResult == DialogResult.OK)
			{
				Albeno.Pos.CardsServer.Card cardInformation = new Albeno.Pos.CardsServer.Card();
				Wait cardGetWait = Wait.Show(Strings.List[166]);
				string error = host.Carder.Get(cardId, alterTrack, manual, bufferRight, cardInformation);
				cardGetWait.Close();
				if (error == null)
				{
					// A card without an owner, or with a blocked owner, shows a message and leaves
					// the form open with no result.
					if (host.Carder.Card.Owner == null)
					{
						Message.Show(this, Strings.List[2], Strings.List[562], Strings.List[0]);
						this.owner.Buffer = this.owner;
						return;
					}
					if (host.Carder.Card.Owner.Blocked)
					{
						Message.Show(this, Strings.List[2], Strings.List[563], Strings.List[0]);
						this.owner.Buffer = this.owner;
						return;
					}
					MessageAlertDisplay.MessageAlertDisplayCarderInfo(this, cardInformation, host.User.Point.Sector.Unit.Name);
					// A card success sets `result` but leaves `resultStatus` at its earlier value,
					// which starts as Cancel.
					this.result = new Result(this.host.Carder.Card.Owner.Id, 1, this.host.Carder.Card.Owner.Name);
					this.owner.Buffer = this.owner;
					Close();
					return;
				}
				Message.Show(this, Strings.List[2], Strings.List[69], error);
			}
			this.owner.Buffer = this.owner;
		}

		protected override bool OnArrow(Keys keys)
		{
			// In phase 0, Up does nothing. Next, Left and Right open the invoice-number entry,
			// which returns at once unless the invoice button exists.
			if (this.Ptr == 1)
				this.resultsSearch.OnArrow(keys);
			else
			{
				switch (keys)
				{
					case Keys.Up:
						break;
					case Keys.Next:
					case Keys.Left:
					case Keys.Right:

						buttonInvoiceNo_Clicked(null,null);
						break;
				}
			}
			return true;
		}

		protected override bool OnBoard()
		{
			this.lettersWhats.OnBoard();
			return true;
		}

		protected override bool OnAlt(Keys keyCode)
		{
			// In the results phase, Alt acts as the Other button whatever `otherEnabled` is.
			if (this.Ptr == 1)
				this.buttonOther_Clicked(null, null);
			return false;
		}

		protected override bool OnDelete()
		{
			// In phase 0, Delete removes typed input. In phase 1 it acts as Back, but only while
			// that button is enabled.
			if (this.Ptr == 0)
				this.lettersWhats.OnDelete();
			else if (this.buttonBack.Enabled)
				this.buttonBack_Clicked(null, null);
			return true;
		}

		protected override bool OnDigit(char digit)
		{
			if (this.Ptr == 0)
				this.lettersWhats.OnDigit(digit);
			return true;
		}

		protected override bool OnEnter()
		{
			if (this.Ptr == 0)
				this.lettersWhats.OnEnter();
			else
				this.buttonOk_Clicked(null, null);
			return true;
		}

		protected override bool OnEscape()
		{
			// Escape closes the form from phase 0 and goes back to phase 0 from phase 1.
			if (this.Ptr == 0)
				this.buttonEnd_Clicked(null, null);
			else
				this.buttonBack_Clicked(null, null);
			return true;
		}

		protected override bool OnLetter(char letter)
		{
			if (this.Ptr == 0)
				this.lettersWhats.OnLetter(letter);
			return true;
		}

		protected override bool OnSpace()
		{
			if (this.Ptr == 0)
				this.lettersWhats.OnSpace();
			return true;
		}

		public long InvoiceProFormaNo
		{
			get { return this.invoiceproFormaNo; }
		}

		private void buttonInvoiceNo_Clicked(object sender,EventArgs e)
		{
			if (DesignMode) return;
			// Invoice entry is allowed only in phase 0 and only when the button exists.
			if (Ptr == 1 || ! hasInvoiceNoButton) return;

			TextDialog dialog = new TextDialog(Strings.List[693] + "", Strings.List[457]);
			// The maximum length is the digit count of `long.MaxValue`, 19, so 1 to 19 characters
			// are accepted.
			dialog.SetInputLengthRange(1,long.MaxValue.ToString(CultureInfo.InvariantCulture).Length);
			dialog.Password = false;
			
			if (dialog.ShowDialog() == DialogResult.Cancel)
				return;

			try
			{
				// Text that does not convert, such as letters or a 19-digit value above
				// `long.MaxValue`, becomes 0. Zero is then rejected by the check below, and the
				// form stays open.
				invoiceproFormaNo = Convert.ToInt64(dialog.DialogText);
			}
			catch
			{
				invoiceproFormaNo = 0;
			}

			if (invoiceproFormaNo == 0)
			{
				Message.Show(this, Strings.List[1], Strings.List[56], Strings.List[693]);
				return;
			}

			// This shares the `AcceptOther` status with the Other button, so callers must also
			// look at `InvoiceProFormaNo`, which is non-zero only on this path.
			this.resultStatus = ResultStatusType.AcceptOther;
			Close();
		}

		private void InitializeComponent()
		{
			this.headerSearch = new Albeno.Pos.UI.Controls.Header();
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.buttonInternalCard = new Albeno.Pos.UI.Controls.Button();
			this.buttonBack = new Albeno.Pos.UI.Controls.Button();
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.buttonOther = new Albeno.Pos.UI.Controls.Button();
			this.whatSearch = new Albeno.Pos.UI.Controls.What();
			this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
			this.panelWhats = new System.Windows.Forms.Panel();
			this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
			this.panelWhats.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerSearch
			// 
			this.headerSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.headerSearch.Location = new System.Drawing.Point(0, 0);
			this.headerSearch.Name = "headerSearch";
			this.headerSearch.Ptr = 144;
			this.headerSearch.Size = new System.Drawing.Size(800, 40);
			this.headerSearch.TabIndex = 1;
			// 
			// buttonEnd
			// 
			this.buttonEnd.Location = new System.Drawing.Point(0, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex = 7;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// buttonInternalCard
			// 
			this.buttonInternalCard.Location = new System.Drawing.Point(100, 0);
			this.buttonInternalCard.Visible = false;
			this.buttonInternalCard.Name = "buttonInternalCard";
			this.buttonInternalCard.Ptr = 159;
			this.buttonInternalCard.Size = new System.Drawing.Size(100, 40);
			this.buttonInternalCard.TabIndex = 7;
			this.buttonInternalCard.Clicked += new System.EventHandler(this.buttonInternalCard_Clicked);
			// 
			// buttonBack
			// 
			this.buttonBack.Location = new System.Drawing.Point(0, 40);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.Ptr = 37;
			this.buttonBack.Size = new System.Drawing.Size(100, 40);
			this.buttonBack.TabIndex = 8;
			this.buttonBack.Visible = false;
			this.buttonBack.Clicked += new System.EventHandler(this.buttonBack_Clicked);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Ptr = 39;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 9;
			this.buttonOk.Visible = false;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// buttonOther
			// 
			this.buttonOther.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOther.Location = new System.Drawing.Point(600, 0);
			this.buttonOther.Name = "buttonOther";
			this.buttonOther.Ptr = 570;
			this.buttonOther.Size = new System.Drawing.Size(100, 40);
			this.buttonOther.TabIndex = 9;
			this.buttonOther.Visible = false;
			this.buttonOther.Clicked += new System.EventHandler(this.buttonOther_Clicked);
			// 
			// whatSearch
			// 
			this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.whatSearch.Location = new System.Drawing.Point(0, 40);
			this.whatSearch.Name = "whatSearch";
			this.whatSearch.Size = new System.Drawing.Size(800, 40);
			this.whatSearch.TabIndex = 10;
			this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
			// 
			// resultsSearch
			// 
			this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.resultsSearch.Location = new System.Drawing.Point(0, 80);
			this.resultsSearch.Name = "resultsSearch";
			this.resultsSearch.Size = new System.Drawing.Size(800, 520);
			this.resultsSearch.TabIndex = 11;
			// 
			// panelWhats
			// 
			this.panelWhats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panelWhats.Controls.Add(this.lettersWhats);
			this.panelWhats.Location = new System.Drawing.Point(0, 80);
			this.panelWhats.Name = "panelWhats";
			this.panelWhats.Size = new System.Drawing.Size(800, 520);
			this.panelWhats.TabIndex = 12;
			// 
			// lettersWhats
			// 
			this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.lettersWhats.Location = new System.Drawing.Point(10, 280);
			this.lettersWhats.Name = "lettersWhats";
			this.lettersWhats.Size = new System.Drawing.Size(780, 240);
			this.lettersWhats.TabIndex = 0;
			// 
			// Partners
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.panelWhats);
			this.Controls.Add(this.resultsSearch);
			this.Controls.Add(this.buttonOther);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonInternalCard);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.headerSearch);
			this.Controls.Add(this.whatSearch);
			this.Name = "Partners";
			this.panelWhats.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}

}
