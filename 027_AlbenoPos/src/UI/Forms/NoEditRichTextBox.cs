namespace Albeno.Pos.UI.Forms
{
	using System.Windows.Forms;

	/// <summary>
	/// Text box for long texts such as a journal; Suspend and Resume hold its layout while the
	/// text is replaced.
	/// </summary>
	internal class NoEditRichTextBox : RichTextBox
	{
		public void Suspend()
		{
			this.SuspendLayout();
		}

		public void Resume()
		{
			this.ResumeLayout();
			this.Invalidate();
		}
	}
}
