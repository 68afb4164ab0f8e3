/*
 * Takes a search text, runs it through the host and lets the user pick one returned row, which is
 * stored in Result before the form closes. Ptr tracks the page. On 0, the query is typed and keys
 * go to the on-screen letter pad. On 1, results are browsed: arrows move through the list and
 * Enter accepts. whatSearch_EditsEnter moves from 0 to 1, and buttonBack_Clicked moves back,
 * undoing each visibility and enabled change.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
 
	/// <summary>
	/// Summary description for Search.
	/// </summary>
	internal class Search : Base
	{
		private Host Host;
		/// <summary>
		/// Stays null unless a row is accepted, so callers can tell a cancelled search from a
		/// choice.
		/// </summary>
		public Result Result;
		#region Windows Form Designer generated code
		private Header headerSearch;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Albeno.Pos.UI.Controls.Button buttonBack;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private What whatSearch;
		private Results resultsSearch;
		private Letters lettersWhats;
		private Panel panelWhats;

		/// <summary>Required designer variable</summary>
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
		/// Passed to Host.Search; when false, the header is also switched to a different text
		/// index.
		/// </summary>
		private bool _Records = true;

		public Search(Host host, bool records)
		{
			InitializeComponent();
			Host = host;
			this._Records = records;
			if (!this._Records)
			{
				this.headerSearch.Ptr = 67;
			}
			lettersWhats.Owner = whatSearch;
			// Without a touch screen, the end button and letter pad are hidden and keys drive the
			// form.
			if (!Touch)
			{
				buttonEnd.Visible = lettersWhats.Visible = false;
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
			headerSearch = new Albeno.Pos.UI.Controls.Header();
			buttonEnd = new Albeno.Pos.UI.Controls.Button();
			buttonBack = new Albeno.Pos.UI.Controls.Button();
			buttonOk = new Albeno.Pos.UI.Controls.Button();
			whatSearch = new Albeno.Pos.UI.Controls.What();
			resultsSearch = new Albeno.Pos.UI.Controls.Results();
			panelWhats = new System.Windows.Forms.Panel();
			lettersWhats = new Albeno.Pos.UI.Controls.Letters();
			panelWhats.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerSearch
			// 
			this.headerSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.headerSearch.Location = new System.Drawing.Point(0, 0);
			this.headerSearch.Name = "headerSearch";
			this.headerSearch.Ptr = 66;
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
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Ptr = 39;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 9;
			this.buttonOk.Visible = false;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// whatSearch
			// 
			this.whatSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.whatSearch.Location = new System.Drawing.Point(0, 40);
			this.whatSearch.Name = "whatSearch";
			this.whatSearch.Size = new System.Drawing.Size(800, 40);
			this.whatSearch.TabIndex = 10;
			this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
			// 
			// resultsSearch
			// 
			this.resultsSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.resultsSearch.Location = new System.Drawing.Point(0, 80);
			this.resultsSearch.Name = "resultsSearch";
			this.resultsSearch.Size = new System.Drawing.Size(800, 520);
			this.resultsSearch.TabIndex = 11;
			// 
			// panelWhats
			// 
			this.panelWhats.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			// Search
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.panelWhats);
			this.Controls.Add(this.resultsSearch);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.headerSearch);
			this.Controls.Add(this.whatSearch);
			this.Name = "Search";
			this.panelWhats.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		private void buttonBack_Clicked(object sender, System.EventArgs e)
		{
			if (Touch)
			{
				buttonBack.Visible = buttonOk.Visible = false;
			}
			lettersWhats.OnDelete();
			whatSearch.Enabled = true;
			Ptr = 0;
			panelWhats.BringToFront();
			// The list is emptied and detached so the next search starts with no stale rows, and
			// OK does nothing until a new list is set.
			resultsSearch.List.Clear();
			resultsSearch.List = null;
		}
		private void buttonEnd_Clicked(object sender, System.EventArgs e)
		{
			Close();
		}
		private void buttonOk_Clicked(object sender, System.EventArgs e)
		{
			if (resultsSearch.List != null)
			{
				// Takes the row at the current position; a null entry leaves the form open.
				Result result = resultsSearch.List[resultsSearch.Current];
				if (result != null)
				{
					Result = result;
					Close();
				}
			}
		}
		private void whatSearch_EditsEnter(object sender, System.EventArgs e)
		{
			Albeno.Pos.Search search = new Albeno.Pos.Search(whatSearch.Buffer);
			Wait wait = Wait.Show(Strings.List[68]);
			// Runs synchronously while the wait box shows; a non-null Errors keeps the form on the
			// query page and shows the message.
			Errors errors = Host.Search(search, _Records);
			wait.Hide();
			if (errors != null)
			{
				Message.Show(this, Strings.List[2], Strings.List[69], errors.Message);
			}
			else
			{
				resultsSearch.List = search.Results;
				if (Touch)
				{
					buttonBack.Visible = buttonOk.Visible = true;
				}
				whatSearch.Enabled = false;
				Ptr = 1;
				panelWhats.SendToBack();
			}
			wait.Close();
		}
		protected override bool OnArrow(Keys keys)
		{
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
			if (Ptr == 0)
			{
				lettersWhats.OnDelete();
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
			}
			return true;
		}
		protected override bool OnEnter()
		{
			if (Ptr == 0)
			{
				lettersWhats.OnEnter();
			}
			else
			{
				buttonOk_Clicked(null, null);
			}
			return true;
		}
		protected override bool OnEscape()
		{
			if (Ptr == 0)
			{
				buttonEnd_Clicked(null, null);
			}
			else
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
	}
}
