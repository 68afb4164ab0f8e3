/*
 * Splits one raw journal record into named fields and exposes where journal logs are kept. Parser
 * expects the markers in a fixed order and peels each field off the front of the buffer in turn. A
 * missing marker makes IndexOf return -1 and Substring throw ArgumentOutOfRangeException. Path is
 * the application's base directory and FolderLog is the fixed JournalLogs subfolder.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace ESIR_API.Fiscals
{
    class JournalSynchronize : ILogSynchronize
    {
        private string path;
        private string folderLog = "JournalLogs";

        private const string _journalRaw = "@JournalRaw = \n";
        private const string _payload = ",@Payload = ";
        private const string _ikof = ",@Ikof = ";
        private const string _verificationQRCode = ",@verificationQRCode=";
        private const string _invoiceNo = ",@InvoiceNo=";
        private const string _invoiceExtension = ",@InvoiceExtension=";


        internal JournalSynchronize()
        {
            path = AppDomain.CurrentDomain.BaseDirectory;

        }

        public IDictionary<string, string> Parser(string buffer)
        {
            buffer = buffer.Replace(_journalRaw, string.Empty);

            // The journal is cut before line breaks are removed, so it keeps its own line breaks.
            // Replace then drops every copy of the journal text from the buffer.
            string journal = buffer.Substring(0, buffer.IndexOf(_payload, StringComparison.CurrentCulture));
            buffer = buffer.Replace(journal, string.Empty);
            // Strips all CRLF, CR and LF sequences from the remaining fields.
            buffer = Regex.Replace(buffer, @"\r\n?|\n", string.Empty);
            buffer = buffer.Replace(_payload, string.Empty);

            // Each later field is the text up to the next marker. Substring drops that text and
            // Replace removes the marker, e.g. "X,@verificationQRCode=Q" yields ikof "X" and
            // leaves "Q".
            string payload = buffer.Substring(0, buffer.IndexOf(_ikof, StringComparison.CurrentCulture));
            buffer = buffer.Substring(payload.Length);
            buffer = buffer.Replace(_ikof, string.Empty);

            string ikof = buffer.Substring(0, buffer.IndexOf(_verificationQRCode, StringComparison.CurrentCulture));
            buffer = buffer.Substring(ikof.Length);
            buffer = buffer.Replace(_verificationQRCode, string.Empty);

            string verificationQRCode = buffer.Substring(0, buffer.IndexOf(_invoiceNo, StringComparison.CurrentCulture));
            buffer = buffer.Substring(verificationQRCode.Length);
            buffer = buffer.Replace(_invoiceNo, string.Empty);

            string invoiceNo = buffer.Substring(0, buffer.IndexOf(_invoiceExtension, StringComparison.CurrentCulture));
            buffer = buffer.Substring(invoiceNo.Length);
            buffer = buffer.Replace(_invoiceExtension, string.Empty);


            // Whatever remains after the last marker is the invoice extension, possibly empty.
            string invoiceExtension = buffer.Substring(0, buffer.Length);

            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("journal", journal);
            dictionary.Add("payload", payload);
            dictionary.Add("ikof", ikof);
            dictionary.Add("verificationQRCode", verificationQRCode);
            dictionary.Add("invoiceNo", invoiceNo);
            dictionary.Add("invoiceExtension", invoiceExtension);

            return dictionary;
        }

        public string Path { get  {  return path; } }

        public string FolderLog { get {return folderLog; } }
    }
}
