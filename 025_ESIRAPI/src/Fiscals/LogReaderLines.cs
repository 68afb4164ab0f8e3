/*
 * Sends each .txt file in a log folder to the server as one successful-fiscalization record, and
 * deletes the file once it is stored. Each line is parsed on its own, and its first key/value pair
 * goes into a dictionary for that file, so a file is a list of one-field lines. The known keys
 * fill the response and the ids passed to InsertPayloadForSuccess. Failures are gathered into one
 * message and those files are kept. The result is null when the folder is missing or all files
 * succeeded.
 */
using ESIR_API.Hosts;
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESIR_API.Fiscals
{
    internal class LogReaderLines
    {
        ILogSynchronize logSynchronize;
        IServer server;
        private string ext = "*.txt";

        internal LogReaderLines(ILogSynchronize logSynchronize, IServer server)
        {
            this.logSynchronize = logSynchronize;
            this.server = server;
        }

        internal Errors Synchronize()
        {
            string pathFolder =
                string.Format(@"{0}\{1}", logSynchronize.Path, logSynchronize.FolderLog);
            if (!Directory.Exists(pathFolder)) return null;

            // One dictionary is reused for all files and cleared at the start of each.
            IDictionary<string, string> inputMain = new Dictionary<string, string>();

            string err = string.Empty;

            try
            {
                foreach (string file in Directory.EnumerateFiles(pathFolder, ext))
                {
                    if (File.Exists(file))
                    {
                        try
                        {
                        inputMain.Clear();
                        using (StreamReader reader = new StreamReader(file))
                        {
                            string input;
                            while ((input = reader.ReadLine()) != null)
                            {
                                var data = logSynchronize.Parser(input);
                                // Add throws when two lines carry the same key, and First throws
                                // when a line parses to nothing. Either case fails only this file,
                                // through the catch below.
                                inputMain.Add(data.First());
                            }
                            reader.Close();
                        }

                        InvoiceFiscalizationResponsePos response = new InvoiceFiscalizationResponsePos();
                        string ikof = string.Empty;
                        Guid orgUnitId = Guid.Empty;
                        int fk_OrgJedinica = 0;
                        short fk_PoslovniProstor = 0;

                        // int.Parse, short.Parse and Convert.ToDateTime throw on malformed values.
                        // That skips only this file through the catch below.
                        foreach (string o in inputMain.Keys)
                        {
                            var p = inputMain[o];
                            if (o == "ikof") ikof = p.ToString();
                            if (o == "jikr") response.invoiceNumber = p.ToString();
                            if (o == "verifyUrl") response.verificationUrl = p.ToString();
                            // The id_RacunaIliSesije value goes into orgUnitId and stays
                            // Guid.Empty when it is not a GUID.
                            if (o == "id_RacunaIliSesije") Guid.TryParse(p.ToString(), out orgUnitId);
                            if (o == "fk_OrgJedinica") fk_OrgJedinica = int.Parse(p.ToString());
                            // Convert.ToDateTime parses using the current culture's date format.
                            if (o == "radniDan") response.sdcDateTime = Convert.ToDateTime(p);
                            if (o == "brojKase") fk_PoslovniProstor = short.Parse(p.ToString());
                        }

                        var error =
                            this.server.InsertPayloadForSuccess(response, ikof, orgUnitId, fk_OrgJedinica, fk_PoslovniProstor, 1);

                        // The file is deleted only on success, so a rejected file remains for the
                        // next run.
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
                            err = err + "Datoteka: " + file + " exception : " + ex.Message + Environment.NewLine;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                err = err + "exception : " + ex.InnerException + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(err))
                return null;
            else return new Errors(err, ErrorType.ServiceAuthentication);
        }
    }
}
