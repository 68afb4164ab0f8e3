/*
 * Sends each .txt file in a log folder to the server as a journal entry, and deletes the file once
 * it is stored. The ILogSynchronize parses the whole file text into named values that fill an
 * InvoiceResponse. Failures are gathered into one message, and those files stay for a later run.
 * Returns null when the folder is missing or every file succeeded.
 */
using ESIR_API.Hosts;
using System;
using System.Collections.Generic;
using System.IO;

namespace ESIR_API.Fiscals
{
    internal class LogReaderAll
    {
        ILogSynchronize logSynchronize;
        IServer server;
        private string ext = "*.txt";

        internal LogReaderAll(ILogSynchronize logSynchronize, IServer server)
        {
            this.logSynchronize = logSynchronize;
            this.server = server;
        }

        internal Errors Synchronize()
        {
            // Path and FolderLog are joined with a backslash: "C:\E" and "J" give "C:\E\J".
            string pathFolder =
                string.Format(@"{0}\{1}", logSynchronize.Path, logSynchronize.FolderLog);
            if (!Directory.Exists(pathFolder)) return null;

            string err = string.Empty;

            try
            {
                // The inner try is per file, so one bad file is recorded and the loop continues
                // with the rest.
                foreach (string file in Directory.EnumerateFiles(pathFolder, ext))
                try
                {
                    string input = File.ReadAllText(file);

                    var data = logSynchronize.Parser(input);

                    string journal = string.Empty;
                    string payload = string.Empty;
                    Guid ikof = Guid.Empty;
                    string qr = string.Empty;
                    string invoiceNumber = string.Empty;
                    string invoiceExtension = string.Empty;

                    // Unknown keys are ignored. Missing keys keep their empty defaults, and ikof
                    // stays Guid.Empty when its value is not a GUID.
                    foreach (string o in data.Keys)
                    {
                        var p = data[o];
                        if (o == "journal") journal = p.ToString();
                        if (o == "payload") payload = p.ToString();
                        if (o == "ikof") Guid.TryParse(p.ToString(), out ikof);
                        if (o == "verificationQRCode") qr = p.ToString();
                        if (o == "invoiceNo") invoiceNumber = p.ToString();
                        if (o == "invoiceExtension") invoiceExtension = p.ToString();
                    }

                    // invoiceNumber fills two arguments, and the current local time is used rather
                    // than a time read from the file.
                    InvoiceResponse response = new InvoiceResponse(journal, payload, ikof, string.Empty, false, invoiceNumber, qr, invoiceNumber, DateTime.Now, invoiceExtension, new List<string>());

                    Errors error = this.server.InsertJournal(response, 1, new List<string>());
                    
                    // The file is deleted only after the server accepted it, so a rejected file is
                    // retried on the next run.
                    if (error == null)
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                    else
                    {
                        err = err + "Datoteka: " + file + Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    // The inner exception's message is preferred when there is one, because it
                    // usually carries the underlying cause.
                    err = err + "Datoteka: " + file + " exception : " + (ex.InnerException ?? ex).Message + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                err = err + "exception : " + (ex.InnerException ?? ex).Message + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(err))
                return null;
            else return new Errors(err, ErrorType.ServiceAuthentication);
        }
    }
}
