/*
 * Writes fiscalization results as text files under a configured local folder, one file per request
 * id. Online fiscalization parameters go into a FiscalLogs subfolder and journal data into a
 * JournalLogs subfolder. A null or empty folder path turns both methods into no-ops. File system
 * failures are caught and written to the log together with the formatted text, so callers never
 * see them.
 */
using System;
using System.IO;

namespace ESIR_API.Hosts
{
    internal class FiscalizationLogs
    {
        private string logRequestAsFileLocal;
        internal FiscalizationLogs(string logRequestAsFileLocal)
        {
            this.logRequestAsFileLocal = logRequestAsFileLocal;
        }

        public void FiscalizationOnLine(short tipOperacije, Guid pkGuid, string requestId, string invoiceNumber, string verificationUrl, Guid idRacunaIliSesije, int fk_oj, DateTime sdcDateTime, short brojKase)
        {
            if (string.IsNullOrEmpty(logRequestAsFileLocal))
            {
                return;
            }
            // The text is built before the try so that the catch can still log it when writing
            // fails.
            string rawStatement = string.Format("@TipOperacije={0}\n@Pk_Guid={1}\n@IKOF={2}\n@JIKR={3}\n@VerifyUrl={4}\n@ID_RacunaIliSesije={5}\n@FK_OrgJedinica={6}\n@RadniDan={7}\n@BrojKase={8}",
                tipOperacije, pkGuid, requestId, invoiceNumber, verificationUrl, idRacunaIliSesije, fk_oj, sdcDateTime, brojKase);
            try
            {
                // Paths are joined with a backslash, so the layout assumes Windows;
                // CreateDirectory does nothing when the folder already exists.
                string tempDir = string.Format("{0}\\{1}", logRequestAsFileLocal, "FiscalLogs");
                Directory.CreateDirectory(tempDir);

                string fileName = string.Format("{0}\\{1}.txt", tempDir, requestId);
                // WriteAllText replaces any existing file, so a second call with the same request
                // id overwrites the earlier record.
                File.WriteAllText(fileName, rawStatement);
            }
            catch(Exception ex)
            {
                Logger.Log.Info("FiscalizationLogs FiscalizationOnLine failed error:" + ex.Message);
                Logger.Log.Info("Raw parameters on insert  pos_FiskalizacijaOnline ==> " + rawStatement);
            }
        }

        public void FiscalizationJournal(IInvoiceResponse invoiceResponse)
        {
            if (string.IsNullOrEmpty(logRequestAsFileLocal))
            {
                return;
            }
            // The response is read outside the try, so a null invoiceResponse throws to the caller
            // rather than being logged.
            string rawStatement = string.Format("@JournalRaw = \n{0},@Payload = {1}\n,@Ikof = {2}\n,@verificationQRCode={3}\n,@InvoiceNo={4}\n,@InvoiceExtension={5}",
                invoiceResponse.Journal, invoiceResponse.PayLoadJSon, invoiceResponse.RequestId, invoiceResponse.VerificationQRCode, invoiceResponse.InvoiceNumber, invoiceResponse.InvoiceExtension);

            try
            {
                string tempDir = string.Format("{0}\\{1}", logRequestAsFileLocal, "JournalLogs");
                Directory.CreateDirectory(tempDir);

                string fileName = string.Format("{0}\\{1}.txt", tempDir, invoiceResponse.RequestId.ToString());
                File.WriteAllText(fileName, rawStatement);
            }
            catch (Exception ex)
            {
                Logger.Log.Info("JournalLogs esir_Journal failed error:" + ex.Message);
                Logger.Log.Info("Raw parameters on insert esir_Journal ==> " + rawStatement);
            }
        }
    }
}
