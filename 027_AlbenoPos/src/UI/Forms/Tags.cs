/*
 * Shows a Payment.TagCollection for editing and hands it back in Result when the tag list raises
 * EditsEnter. All key input, including a whole scanned buffer, is forwarded to the letter pad,
 * whose Owner is the tag list.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
 
	/// <summary>
	/// Summary description for Tags.
	/// </summary>
	internal class Tags : Base
	{
		#region Windows Form Designer generated code
		private Header headerTags;
		private Panel holderTags;
		private Albeno.Pos.UI.Controls.Tags tagsPaid;
		private Letters lettersTasks;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
 
		private System.ComponentModel.Container components = null;
		#endregion
 
		/// <summary>
		/// Null if the form closes through End or Escape rather than by confirming.
		/// </summary>
		public Payment.TagCollection Result;
 
		public Tags(string header, Payment.TagCollection tags)
		{
			InitializeComponent();
			headerTags.Buffer = header;
 
			tagsPaid.List = tags;
			if (!Touch)
			{
				// Without touch, the whole letter pad panel is hidden, yet keys still reach
				// lettersTasks.
				buttonEnd.Visible = holderTags.Visible = false;
			}
			lettersTasks.Owner = tagsPaid;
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
		private void InitializeComponent()
		{
			this.headerTags = new Albeno.Pos.UI.Controls.Header();
			this.holderTags = new System.Windows.Forms.Panel();
			this.lettersTasks = new Albeno.Pos.UI.Controls.Letters();
			this.tagsPaid = new Albeno.Pos.UI.Controls.Tags();
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.holderTags.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerTags
			// 
			this.headerTags.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerTags.Large = true;
			this.headerTags.Location = new System.Drawing.Point(0, 0);
			this.headerTags.Name = "headerTags";
			this.headerTags.Ptr = 47;
			this.headerTags.Size = new System.Drawing.Size(800, 40);
			this.headerTags.TabIndex = 2;
			// 
			// holderTags
			// 
			this.holderTags.Controls.Add(this.lettersTasks);
			this.holderTags.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.holderTags.Location = new System.Drawing.Point(0, 360);
			this.holderTags.Name = "holderTags";
			this.holderTags.Size = new System.Drawing.Size(800, 240);
			this.holderTags.TabIndex = 3;
			// 
			// lettersTasks
			// 
			this.lettersTasks.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.lettersTasks.Location = new System.Drawing.Point(10, 0);
			this.lettersTasks.Name = "lettersTasks";
			this.lettersTasks.Size = new System.Drawing.Size(780, 240);
			this.lettersTasks.TabIndex = 1;
			// 
			// tagsPaid
			// 
			this.tagsPaid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tagsPaid.Location = new System.Drawing.Point(0, 40);
			this.tagsPaid.Name = "tagsPaid";
			this.tagsPaid.Size = new System.Drawing.Size(800, 320);
			this.tagsPaid.TabIndex = 4;
			this.tagsPaid.EditsEnter += new System.EventHandler(this.tagsPaid_EditsEnter);
			// 
			// buttonEnd
			// 
			this.buttonEnd.Location = new System.Drawing.Point(0, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex = 8;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// Tags
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.tagsPaid);
			this.Controls.Add(this.holderTags);
			this.Controls.Add(this.headerTags);
			this.Name = "Tags";
			this.holderTags.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void buttonEnd_Clicked(object sender, EventArgs e)
		{
			Close();
		}
		private void tagsPaid_EditsEnter(object sender, EventArgs e)
		{
			// Confirming hands back the control's current list.
			Result = tagsPaid.List;
			Close();
		}
		/// <summary>
		/// A whole buffer is passed on as one packet rather than key by key.
		/// </summary>
		public override void OnBuffer(string buffer)
		{
			lettersTasks.OnPacket(buffer);
		}
		protected override bool OnDecimal()
		{
			lettersTasks.OnDecimal();
			return true;
		}
		protected override bool OnDelete()
		{
			lettersTasks.OnDelete();
			return true;
		}
		protected override bool OnDigit(char digit)
		{
			lettersTasks.OnDigit(digit);
			return true;
		}
		protected override bool OnEnter()
		{
			lettersTasks.OnEnter();
			return true;
		}
		protected override bool OnEscape()
		{
			if (buttonEnd.Enabled)
			{
				buttonEnd_Clicked(null, null);
			}
			return true;
		}
		protected override bool OnLetter(char letter)
		{
			lettersTasks.OnLetter(letter);
			return true;
		}
		protected override bool OnSpace()
		{
			lettersTasks.OnSpace();
			return true;
		}
	}
}
