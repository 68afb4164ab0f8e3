/*
 * Reads each .txt file in the configured log folder as one whole text. The ILogSynchronize parser
 * turns that text into tag/value pairs, and an InvoiceResponse built from the known tags is stored
 * with InsertJournal. A file is deleted only after the insert returns no error, so failed files
 * stay in place and are read again on the next call. Failures are gathered as text and returned as
 * one Errors value.
 */
using ESIR_API.Hosts;
using System;
using System.Collections.Generic;
using System.IO;

namespace ESIR_API.Fiscals
{
    class LogReaderAll
    {
        ILogSynchronize logSynchronize;
        IServer server;

        string ext = "*.txt";

        internal LogReaderAll(ILogSynchronize logSynchronize, IServer server)
        {
            this.logSynchronize = logSynchronize;
            this.server = server;
        }

        internal Errors Synchronize()
        {
            // A missing folder means there is nothing to synchronize; the method returns null, not
            // an error.
            string folder = string.Format("{0}\\{1}", logSynchronize.Path, logSynchronize.FolderLog);
            if (!Directory.Exists(folder))
                return null;

            string error = string.Empty;
            try
            {
                // Each file has its own try, so one bad file does not stop the others. The outer
                // catch covers failures of the enumeration itself.
                foreach (string file in Directory.EnumerateFiles(folder, ext))
                try
                {
                    string readText = File.ReadAllText(file);
                    IDictionary<string, string> response = logSynchronize.Parser(readText);
                    string journal = string.Empty;
                    string payload = string.Empty;
                    Guid ikof = Guid.Empty;

                    string verification = string.Empty;
                    string invoiceNo = string.Empty;
                    string invoiceExtension = string.Empty;

                    Errors error1 = null;
                    // Unknown tags are ignored, and absent tags keep their empty defaults. An ikof
                    // that is not a valid Guid leaves Guid.Empty.
                    foreach (string tag in response.Keys)
                    {
                        object value = response[tag];

                        if (tag == "journal")
                            journal = value.ToString();

                        if (tag == "payload")
                            payload = value.ToString();

                        if (tag == "ikof")
                            Guid.TryParse(value.ToString(), out ikof);

                        if (tag == "verificationQRCode")
                            verification = value.ToString();
                        if (tag == "invoiceNo")
                            invoiceNo = value.ToString();
                        if (tag == "invoiceExtension")
                            invoiceExtension = value.ToString();
                    }

                    // invoiceNo is passed in two argument positions, and DateTime.Now supplies the
                    // time argument.
                    InvoiceResponse successFile = new InvoiceResponse(journal, payload, ikof, string.Empty, false, invoiceNo, verification, invoiceNo, DateTime.Now, invoiceExtension);

                    // A null result means the insert succeeded.
                    error1 = server.InsertJournal(successFile, 1);
                    if (error1 == null)
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                    else
                    { error = error + "Datoteka: " + file + Environment.NewLine; }
                }
                catch (Exception e)
                {
                    // Uses the inner exception's message when there is one.
                    error = error + "Datoteka: " + file + " exception : " + (e.InnerException ?? e).Message + Environment.NewLine;
                }
            }
            catch (Exception e)
            {
                error = error + "exception : " + (e.InnerException ?? e).Message + Environment.NewLine;
            }

            // Null only when no file and no enumeration step failed. Otherwise the text lists each
            // failed file on its own line.
            if (string.IsNullOrEmpty(error))
                return null;
            else
                return new Errors(error, ErrorType.ServiceAuthentication);
        }
    }
}
