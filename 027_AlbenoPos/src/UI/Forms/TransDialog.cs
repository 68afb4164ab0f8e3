namespace Albeno.Pos.UI.Forms
{
	using System.Windows.Forms;

	/// <summary>
	/// Borderless popup base of the notification dialogs; topMost keeps it above the main window.
	/// </summary>
	internal class TransDialog : Form
	{
		public TransDialog(bool topMost)
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = topMost;
		}

		/// <summary>
		/// Left empty because OnPaint clears the whole surface itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
