/*
 * Implements ILpfrInfoInitHelper for the unsent-documents case. The constructor turns the count
 * and the earliest date of unsent documents from an LPFRInfoForESIR into display strings, and
 * Resulter is always OK. The certificate-check message is never assigned here, so it stays null.
 */
namespace Albeno.Pos.UI.Forms
{
	using Albeno.Fiscal.Srb;
	using System.Windows.Forms;

	internal class LpfrInfoInitUnsent : ILpfrInfoInitHelper
	{
		private string messageCertificateCheck;
		private string numberOfUnsentDocuments;
		private string earliestFiscalisationDate;
		internal LpfrInfoInitUnsent(LPFRInfoForESIR helps)
		{
			if (helps != null)
			{
				// "N0" prints the count with no decimals, grouped by the LocalFull format.
				this.numberOfUnsentDocuments = helps.NumberOfUnsentDocuments.ToString("N0", Albeno.Pos.Formats.Digits.LocalFull);
				// A missing date, like a null info object, is shown as "/".
				this.earliestFiscalisationDate = helps.EarliestFiscalisationDateOfUnsentDocuments == null ? "/" : helps.EarliestFiscalisationDateOfUnsentDocuments.Value.ToString("dd.MM.yyyy HH:mm:ss");
			}
			else
			{
				this.numberOfUnsentDocuments = "/";
				this.earliestFiscalisationDate = "/";
			}
		}

		#region ILpfrInfoInitHelper Members

		public string MessageCertificateCheck
		{
			get { return this.messageCertificateCheck; }
		}

		public string NumberOfUnsentDocuments
		{
			get { return this.numberOfUnsentDocuments; }
		}

		public string EarliestFiscalisationDate
		{
			get { return this.earliestFiscalisationDate; }
		}

		public DialogResult Resulter
		{
			get { return DialogResult.OK; }
		}

		#endregion
	}

	
}
