/*
 * Synchronizes fiscal log files line by line. Each line of a .txt file is parsed on its own, and
 * the first pair from each line is merged into one dictionary. From that dictionary the code fills
 * in a fiscalization response, the ikof and the register data, then sends them with
 * InsertPayloadForSuccess. As in LogReaderAll, a file is deleted only after the server reports
 * success, and failures are gathered into one Errors text.
 */
using ESIR_API.Hosts;
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESIR_API.Fiscals
{
    class LogReaderLines
    {
        ILogSynchronize logSynchronize;
        IServer server;

        string ext = "*.txt";

        internal LogReaderLines(ILogSynchronize logSynchronize, IServer server)
        {
            this.logSynchronize = logSynchronize;
            this.server = server;
        }

        internal Errors Synchronize()
        {
            // A missing folder returns null, meaning there is nothing to do.
            string folder = string.Format("{0}\\{1}", logSynchronize.Path, logSynchronize.FolderLog);
            if (!Directory.Exists(folder))
                return null;

            // Reused for every file and cleared at the start of each one, so no values carry over
            // from the previous file.
            IDictionary<string, string> concatResponse = new Dictionary<string, string>();

            string error = string.Empty;
            try
            {
                foreach (string file in Directory.EnumerateFiles(folder, ext))
                {
                    // Skips a file that was removed between enumeration and processing.
                    if (File.Exists(file))
                    {
                        try
                        {
                        concatResponse.Clear();
                        using (StreamReader sr = new StreamReader(file))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                // The parsed result must hold at least one pair, because First on
                                // an empty result throws and fails the whole file.
                                IDictionary<string, string> keyValuePair = logSynchronize.Parser(line);
                                // A key repeated in a file makes Add throw, which ends processing
                                // of that file only. Only the first pair of each parsed
                                // line is kept.
                                concatResponse.Add(keyValuePair.First());
                            }
                            sr.Close();
                        }

                        // Fields without a matching tag keep their defaults: empty string,
                        // Guid.Empty and zero.
                        InvoiceFiscalizationResponsePos invoiceFiscalizationResonsePos = new InvoiceFiscalizationResponsePos();
                        string ikof = string.Empty;
                        Guid Id_RacunaIliSesije = Guid.Empty;
                        int fk_OrgJedinica = 0;
                        short brojKase = 0;

                        Errors error1 = null;
                        foreach (string tag in concatResponse.Keys)
                        {
                            object value = concatResponse[tag];
                            if (tag == "ikof")
                                ikof = value.ToString();

                            if (tag == "jikr")
                                invoiceFiscalizationResonsePos.invoiceNumber = value.ToString();

                            if (tag == "verifyUrl")
                                invoiceFiscalizationResonsePos.verificationUrl = value.ToString();

                            // An invalid id leaves Guid.Empty and does not fail the file.
                            if (tag == "id_RacunaIliSesije")
                                Guid.TryParse(value.ToString(), out Id_RacunaIliSesije);

                            // int.Parse, short.Parse and Convert.ToDateTime throw on bad values,
                            // and that stops processing of this file only.
                            if (tag == "fk_OrgJedinica")
                                fk_OrgJedinica = int.Parse(value.ToString());

                            // Convert.ToDateTime reads the text using the current culture's date
                            // format.
                            if (tag == "radniDan")
                                invoiceFiscalizationResonsePos.sdcDateTime = Convert.ToDateTime(value);

                            if (tag == "brojKase")
                                brojKase = short.Parse(value.ToString());
                        }


                        // Sent with whatever tags were found; missing ones are sent as their
                        // defaults.
                        error1 = server.InsertPayloadForSuccess(invoiceFiscalizationResonsePos, ikof,
                               Id_RacunaIliSesije, fk_OrgJedinica, brojKase, 1);
                        // Only a null result deletes the file. Otherwise the file stays for a
                        // later run and is listed in the error text.
                        if (error1 == null)
                        {
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                        }
                        else
                        {
                            error = error + "Datoteka: " + file + Environment.NewLine;
                        }
                        }
                        catch (Exception ex)
                        {
                            // A parse failure or a duplicate key in this file is recorded here,
                            // and processing moves on to the next file.
                            error = error + "Datoteka: " + file + " exception : " + ex.Message + Environment.NewLine;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only for failures outside the per-file try, such as enumerating the
                // folder.
                error = error + "exception : " + e.InnerException + Environment.NewLine;
            }

            // Null when every file was stored and deleted, or when there were no files.
            if (string.IsNullOrEmpty(error))
                return null;
            else
                return new Errors(error, ErrorType.ServiceAuthentication);
        }
    }
}
