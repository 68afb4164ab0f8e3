/*
 * Decides, from the LPFR info held in ESIR_API.Configuration, whether a TmSrb fiscal device needs
 * the user's attention. Validated is true only when there are unsent documents and the earliest of
 * them is more than one day old. RevokeCertificateChecked is true when a certificate-check message
 * is present. Any other device, missing info or exception gives false.
 */
namespace Albeno.Pos.UI.Forms
{
	using ESIR_API;
	using System;
	using System.Windows.Forms;

	internal class LpfrInfoForEsirValidator
	{
		private Albeno.Pos.Devices.IFiscal fiscal;

		internal LpfrInfoForEsirValidator(Albeno.Pos.Devices.IFiscal fiscal)
		{
			this.fiscal = fiscal;			
		}

		internal bool Validated()
		{
			try
			{
				// Order matters: GetLPFRInfo is null-checked before its members are read, and the
				// age check runs only once the unsent count is positive.
				if (this.fiscal is Albeno.Pos.Devices.TmSrb && ESIR_API.Configuration.GetLPFRInfo != null && ESIR_API.Configuration.GetLPFRInfo.NumberOfUnsentDocuments > 0 && this.EarliestFiscalisationDateOfUnsentDocumentsChecker())
				{
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		internal bool RevokeCertificateChecked()
		{
			try
			{
				if (this.fiscal is Albeno.Pos.Devices.TmSrb && ESIR_API.Configuration.GetLPFRInfo != null && !string.IsNullOrEmpty(ESIR_API.Configuration.GetLPFRInfo.CertificateCheck))
				{
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		private bool EarliestFiscalisationDateOfUnsentDocumentsChecker()
		{
			double daysUnsent;
			bool check;
			try
			{
				if (ESIR_API.Configuration.GetLPFRInfo.EarliestFiscalisationDateOfUnsentDocuments != null)
				{
					// Local clock minus the stored date, so a date in the future gives a negative
					// value and thus false.
					daysUnsent = (DateTime.Now - ESIR_API.Configuration.GetLPFRInfo.EarliestFiscalisationDateOfUnsentDocuments.Value).TotalDays;
					Albeno.Pos.SCO.OnLogger.OnWarnLog(string.Format("GetLPFRInfo.EarliestFiscalisationDateOfUnsentDocuments has value: {0}. Total days difference equals: {1}", ESIR_API.Configuration.GetLPFRInfo.EarliestFiscalisationDateOfUnsentDocuments, daysUnsent));
					// Strictly more than one day: 1.5 days gives true, exactly 24 hours gives
					// false.
					if (daysUnsent > 1)
					{
						check = true;
					}
					else
					{
						check = false;
					}
				}
				else
				{
					check = false;
				}
			}
			catch
			{
				check = false;
			}
			return check;
		}


	}
}
