/*
 * Implements ILpfrInfoInitHelper for the certificate-check case. Only the message is filled, the
 * unsent count and date are empty strings, and Resulter is always Cancel.
 */
namespace Albeno.Pos.UI.Forms
{
	using System.Windows.Forms;

	internal class LpfrInfoInitCertificateCheck : ILpfrInfoInitHelper
	{
		private string messageCertificateCheck;
		internal LpfrInfoInitCertificateCheck(string messageCertificateCheck)
		{
			this.messageCertificateCheck = messageCertificateCheck;
		}

		#region ILpfrInfoInitHelper Members

		public string MessageCertificateCheck
		{
			get { return this.messageCertificateCheck; }
		}

		public string NumberOfUnsentDocuments
		{
			get { return string.Empty; }
		}

		public string EarliestFiscalisationDate
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Fixed Cancel, whereas LpfrInfoInitUnsent always reports OK.
		/// </summary>
		public DialogResult Resulter
		{
			get { return DialogResult.Cancel; }
		}

		#endregion
	}
}
