/*
 * Collects the four values needed to register a sale again as a copy: the fiscal request payload,
 * the invoice number, the referenced journal number and its date. FillParameters first reads them
 * from the draft's property collection. If any value is empty or the date is before 2000, it
 * queries the fiscalization table joined to the journal table by the receipt GUID. Callers must
 * run FillParameters before reading the properties, which otherwise return their initial defaults.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.LoyaltyWeb
{
    class VReceiptJournalHelper
    {

        /// <summary>
        /// Passed to the query executor for the fallback lookup.
        /// </summary>
        private readonly string connectionString = string.Empty;
        private readonly Draft draft;
        private string payload = string.Empty;
        private string invoiceNo = string.Empty;
        private string jikrDokumentReference = string.Empty;
        /// <summary>
        /// MinValue has year 1, which fails the year-2000 test and forces the database lookup when
        /// the draft has no date.
        /// </summary>
        private DateTime dateTimeReference = DateTime.MinValue;
        /// <summary>
        /// Joins fiscalization rows to journal rows on IKOF; the LEFT JOIN keeps a row with no
        /// journal match, and ISNULL turns a missing invoice number into an empty string. JIKR is
        /// returned as JournalNumber, and the quoted {0} placeholder receives the receipt GUID.
        /// </summary>
        private readonly string xSql = @"SELECT FOL.[Pk_Id],ESIR.[Payload],FOL.[IKOF],FOL.[JIKR],FOL.[RadniDan],FOL.[ID_RacunaIliSesije],ISNULL(ESIR.[InvoiceNo],'') as [InvoiceNo], JIKR as JournalNumber,JournalRaw,verificationQRCode FROM [Hubie_Pos].[dbo].[pos_FiskalizacijaOnline] FOL LEFT OUTER JOIN  [Hubie_Pos].[dbo].[esir_Journal] ESIR on ESIR.Ikof = FOL.[IKOF] where ([ID_RacunaIliSesije] = '{0}')";

        internal VReceiptJournalHelper(Draft draft, string connectionString)
        {
            this.connectionString = connectionString;
            this.draft = draft;
        }

        /// <summary>
        /// Returns false only when the database step throws; a lookup that is not needed, or one
        /// that returns empty values, still gives true.
        /// </summary>
        internal bool FillParameters()
        {
            bool result = true;
            OnLogger.OnInfoLog("VReceiptJournalHelper FillParameters method is called.");
            // Each of the four reads is guarded separately: a missing key leaves the default, a
            // failing read logs and resets that value, and the remaining reads still run.
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.PayloadOnFiscal))
            {
                try
                {
                    payload = draft.PropertyItemCollection.GetString(DraftPropertyType.PayloadOnFiscal);
                }
                catch (Exception exception)
                {
                    OnLogger.OnErrorLog("VReceiptJournalHelper, getting payload parameter from draft PropertyItemCollection error[payload = string.Empty].", exception);
                    payload = string.Empty;
                }
            }
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.ReceiptNumberFiscal))
            {
                try
                {
                    invoiceNo = draft.PropertyItemCollection.GetString(DraftPropertyType.ReceiptNumberFiscal);
                }
                catch (Exception exception)
                {
                    OnLogger.OnErrorLog("VReceiptJournalHelper, getting invoiceNo parameter from draft PropertyItemCollection error[invoiceNo = string.Empty].", exception);
                    invoiceNo = string.Empty;
                }
            }
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.ReferenceDocumentFiscal))
            {
                try
                {
                    jikrDokumentReference = draft.PropertyItemCollection.GetString(DraftPropertyType.ReferenceDocumentFiscal);
                }
                catch (Exception exception)
                {
                    OnLogger.OnErrorLog("VReceiptJournalHelper, getting jikrDokumentReference parameter from draft PropertyItemCollection error[jikrDokumentReference = string.Empty].", exception);
                    jikrDokumentReference = string.Empty;
                }
            }
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.ReferenceDocumentDateFiscal))
            {
                try
                {
                    dateTimeReference = draft.PropertyItemCollection.GetDateTime(DraftPropertyType.ReferenceDocumentDateFiscal);
                }
                catch (Exception exception)
                {
                    OnLogger.OnErrorLog("VReceiptJournalHelper, getting dateTimeReference parameter from draft PropertyItemCollection error[dateTimeReference = DateTime.MinValue].", exception);
                    dateTimeReference = DateTime.MinValue;
                }
            }

            // Example: the draft holds payload, number and reference but no date, so
            // dateTimeReference stays at year 1 and the query runs even though three values were
            // already present.
            if (string.IsNullOrEmpty(payload)
                    || string.IsNullOrEmpty(invoiceNo)
                    || string.IsNullOrEmpty(jikrDokumentReference)
                    || dateTimeReference.Year < 2000)
            {
                try
                {
                    IVratiPodatakExecuteTextWebServiceGenerator masterSql = new VratiPodatakExecuteTextSql(string.Empty);
                    // Single quotes are doubled so the value stays inside the quoted SQL literal.
                    string receiptId = string.Format("{0}", draft.GuidHeaderReceipt).Replace("'", "''");
                    // No matching row makes Rows[0] throw, which the catch turns into a false
                    // result.
                    DataTable dataTable = masterSql.GetDataSetExeTextConnectionString(string.Format(xSql, receiptId), connectionString).Tables[0];
                    // Only the first row is read, and it replaces all four values, including any
                    // already read from the draft; a null Payload from the outer join becomes an
                    // empty string through ToString.
                    payload = dataTable.Rows[0]["Payload"].ToString();
                    invoiceNo = dataTable.Rows[0]["InvoiceNo"].ToString();
                    jikrDokumentReference = dataTable.Rows[0]["JournalNumber"].ToString();
                    dateTimeReference = dataTable.Rows[0]["RadniDan"].Convert2Datum();
                }
                catch (Exception exception)
                {
                    OnLogger.OnErrorLog("VReceiptJournalHelper error occured on calling database for parameters. result on method is false", exception);
                    result = false;
                }
            }
            // Logged on both outcomes with whatever values were obtained, just before returning.
            OnLogger.OnInfoLog(string.Format("VReceiptJournalHelper parameters for VReceipt copy. invoiceNo: {0}, jikrDokumentReference: {1}, dateTimeReference: {2}",
                invoiceNo,jikrDokumentReference,dateTimeReference));
            return result;
        }


        /// <summary>
        /// Read-only views that are meaningful only after FillParameters has run.
        /// </summary>
        internal string Payload { get { return payload; } }
        internal string InvoiceNo { get { return invoiceNo; } }
        internal string JikrDokumentReference { get { return jikrDokumentReference; } }
        internal DateTime DateTimeReference { get { return dateTimeReference; } }
    }
}
