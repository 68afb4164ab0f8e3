using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Windows.Controls.HubieDialogs
{
	/// <summary>
	/// Poruke korisniku kao obični WinForms dijalozi, i prozor "sačekajte" dok traje duža radnja.
	/// </summary>
	public class PorukaDlg
	{
		private static Form dlgCekanje;

		public static void PrikaziGresku(string poruka)
		{
			MessageBox.Show(poruka, "Greška", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Pozivaoci umotavaju uzrok u svoj izuzetak, pa se prikazuju poruke celog lanca.
		/// </summary>
		public static void PrikaziGresku(Exception ex)
		{
			string poruka = ex.Message;
			for (Exception uzrok = ex.InnerException; uzrok != null; uzrok = uzrok.InnerException)
				poruka += "\n" + uzrok.Message;
			PrikaziGresku(poruka);
		}

		public static void PrikaziPorukuOK(string poruka)
		{
			MessageBox.Show(poruka, "Poruka", MessageBoxButtons.OK, MessageBoxIcon.None);
		}

		public static void PrikaziInfoPoruku(string poruka)
		{
			MessageBox.Show(poruka, "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static DialogResult PrikaziDialogPitanjeDaNe(string pitanje)
		{
			return MessageBox.Show(pitanje, "Pitanje", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}

		/// <summary>
		/// Prikazuje prozor "sačekajte" bez čekanja na korisnika; SakriDialog ga sklanja.
		/// </summary>
		public static void PrikaziDialog()
		{
			if (dlgCekanje == null)
			{
				dlgCekanje = new Form();
				dlgCekanje.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				dlgCekanje.StartPosition = FormStartPosition.CenterScreen;
				dlgCekanje.ClientSize = new Size(240, 48);
				dlgCekanje.ShowInTaskbar = false;
				Label tekst = new Label();
				tekst.Dock = DockStyle.Fill;
				tekst.TextAlign = ContentAlignment.MiddleCenter;
				tekst.Text = "Sačekajte...";
				dlgCekanje.Controls.Add(tekst);
			}
			dlgCekanje.Show();
			dlgCekanje.Refresh();
		}

		public static void SakriDialog()
		{
			if (dlgCekanje != null)
				dlgCekanje.Hide();
		}
	}
}
