/*
 * Splits one raw journal log entry into six named parts. It strips the "@JournalRaw = \n" header
 * and takes the journal text up to ",@Payload = ", keeping that text's line breaks. It then
 * removes all line breaks from the rest and cuts the payload, IKOF, verification QR code and
 * invoice number, each up to the next marker. Whatever follows ",@InvoiceExtension=" is the
 * invoice extension. The markers must appear in exactly this order; a missing one makes IndexOf
 * return -1 and Substring throw. Path is the application's base directory and FolderLog is
 * "JournalLogs".
 */
using Albeno.Fiscal.Hubie;
using log4net;

namespace ESIR_API.Fiscals
{
    internal class JournalSynchronize : ILogSynchronize
    {
        const string _journalRaw = "@JournalRaw = \n";
        const string _payload = ",@Payload = "; const string _ikof = ",@Ikof = ";
        const string _verificationQRCode = ",@verificationQRCode="; const string _invoiceNo = ",@InvoiceNo=";
        const string _invoiceExtension = ",@InvoiceExtension=";

        string path; string folderLog = "JournalLogs"; internal JournalSynchronize() { path = System.AppDomain.CurrentDomain.BaseDirectory; }
        public System.Collections.Generic.IDictionary<string, string> Parser(string buffer)
        {
            buffer = buffer.Replace(_journalRaw, string.Empty);

            string journal = buffer.Substring(0, buffer.IndexOf(_payload));
            // Replace drops every occurrence of the journal text, including any copy that appears
            // later in the buffer.
            buffer = buffer.Replace(journal, string.Empty);
            // Line breaks are removed only after the journal is cut out, so the other fields
            // become single lines.
            buffer = System.Text.RegularExpressions.Regex.Replace(buffer, @"\r\n?|\n", string.Empty);
            buffer = buffer.Replace(_payload, string.Empty);

            string payload = buffer.Substring(0, buffer.IndexOf(_ikof));
            // Each step removes the value it just read and then its own marker, so the next marker
            // is at the front of what is left.
            buffer = buffer.Substring(payload.Length);
            buffer = buffer.Replace(_ikof, string.Empty);

            string ikof = buffer.Substring(0, buffer.IndexOf(_verificationQRCode));
            buffer = buffer.Substring(ikof.Length);
            buffer = buffer.Replace(_verificationQRCode, string.Empty);

            string verificationQRCode = buffer.Substring(0, buffer.IndexOf(_invoiceNo));
            buffer = buffer.Substring(verificationQRCode.Length);
            buffer = buffer.Replace(_invoiceNo, string.Empty);

            string invoiceNo = buffer.Substring(0, buffer.IndexOf(_invoiceExtension));
            buffer = buffer.Substring(invoiceNo.Length);
            buffer = buffer.Replace(_invoiceExtension, string.Empty);

            // No closing marker follows, so the rest of the buffer is the invoice extension.
            string invoiceExtension = buffer.Substring(0, buffer.Length);

            System.Collections.Generic.IDictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            dictionary.Add("journal", journal);
            dictionary.Add("payload", payload);
            dictionary.Add("ikof", ikof);
            dictionary.Add("verificationQRCode", verificationQRCode);
            dictionary.Add("invoiceNo", invoiceNo);
            dictionary.Add("invoiceExtension", invoiceExtension);

            return dictionary;
        }

        public string Path
        {
            get { return path; }
        }

        public string FolderLog
        {
            get { return folderLog; }
        }
    }
}
