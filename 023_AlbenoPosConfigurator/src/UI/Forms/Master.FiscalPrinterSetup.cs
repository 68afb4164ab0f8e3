/*
 * Part of the Master form: routines that set up a connected fiscal printer, check its clock, and
 * handle the agent buttons. Each Setup method runs the same sequence against the shared fiscal
 * object. It reads the printer's records, runs a Z report and clears stored records, each method
 * in its own way. It then saves the serial and finish time through posSystemConfigurationManager,
 * updates two form controls and sends a summary built in a StringCollection to fiscal.Document.
 * During the work the form is hidden behind a Wait dialog, and the ref flag darko is set to true
 * once the clearing phase is passed. Agent buttons forward to Request or clear
 * agentSystemConfigurationManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using static Albeno.Pos.Configurator.Devices.Fiscals;
using Albeno.Pos.Configurator.Devices;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal partial class Master : Form
    {
        /// <summary>
        /// Compares the printer clock with the POS clock through fiscal.Time. A null Errors means
        /// the clocks already agree. An error with Ptr 25 only shows its message and stops. Any
        /// other error's message becomes a Yes/No question, and only Yes calls SetTime.
        /// </summary>
        private void SetupOnMK()
        {
            // Seeded with the current time and passed by ref, so Time may overwrite it; this
            // method does not read dtFp afterwards.
            DateTime dtFp = DateTime.Now;
            Errors errors = fiscal.Time(ref dtFp);

            if (errors != null)
            {
                // Ptr 25 is the one error case that offers no way to set the time; the user only
                // sees the message.
                if (errors.Ptr == 25)
                {
                    MessageBox.Show(errors.Message);
                    return;
                }

                // The printer's own error text is used as the question, so what the user reads
                // depends on the fiscal layer. Choosing No leaves the printer clock as it was.
                if (DialogResult.Yes == MessageBox.Show(this, errors.Message, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    fiscal.SetTime();
                }
            }
            else
            {
                MessageBox.Show("DateTime of Printer and Pos are already synchronized.");
            }
        }

        /// <summary>
        /// Setup flow for Fp150. Detect records, run a Z report, add an anchor record at code
        /// 65023, then walk records one at a time below that code, reporting progress. After that
        /// it saves configuration, prints the report and the summary document, and restores the
        /// form.
        /// </summary>
        private void SetupFp150(ref bool darko)
        {
            // The same wait instance receives every status and progress update below and must be
            // closed on each exit path, early returns included.
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            // Collects the lines of the summary passed to fiscal.Document at the very end; lines
            // keep the order in which they are added.
            StringCollection content = new StringCollection();

            // The form stays hidden for the whole run; each early return below sets Visible back
            // to true before leaving.
            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            // Filled by fiscal.Record(records); its Count is logged as "detected" and becomes the
            // progress total for the delete loop.
            Records records = new Records();
            errors = fiscal.Record(records);

            // A detection failure aborts before the Z report or any record change, and darko is
            // left untouched.
            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            // detects is only read here, so serial and owner carry whatever earlier detection
            // stored in it.
            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // The Z report has to succeed before any record is added or removed; on failure the
            // method returns with the printer records unchanged.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            Record record = new Record(65023, "Albeno", 1M, (byte)(this.tariff + 1));
            // Sent before the loop because the loop ends only when a fetched record's Ptr is not
            // below 65023 or the printer returns an error.
            fiscal.Record(record, false);

            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            // Loop state: run stops the walk, and progressValue/lastProgress throttle dialog
            // updates.
            bool run = true;

            int progressValue = 0;
            int lastProgress = 0;

            // Decimal keeps the fraction before the cast. With 200 records, the third one gives
            // 3/200*100 = 1.5, truncated to 1; integer division would stay at 0 until the last
            // record.
            decimal total = records.Count;
            decimal current = 0;

            // Each pass fetches into record. A Ptr below 65023 counts one step and calls
            // fiscal.Record with that Ptr, which the wait text labels as deletion. Then the fetch
            // repeats until the anchor or an error shows up.
            while (run)
            {
                errors = fiscal.Record(record);

                if (errors == null)
                {
                    //last is found
                    if (record.Ptr < 65023)
                    {
                        // Pre-increment makes the first handled record count as 1, so the last of
                        // N records maps to 100.
                        progressValue = (int)(++current / total * 100.0M);

                        // The dialog is updated only when the whole percent changes, so thousands
                        // of records still cause at most one update per percent value.
                        if (progressValue != lastProgress)
                        {
                            wait.Update(null, null, progressValue);
                            lastProgress = progressValue;
                        }

                        // Works on the Ptr just returned by the fetch; the next pass fetches again
                        // into the same record instance.
                        fiscal.Record(record.Ptr);
                    }
                    else
                    {
                        // A Ptr of 65023 or more means the anchor was reached, which the code
                        // treats as the end of the walk.
                        run = false;
                    }
                }
                else
                {
                    // Any error ends the walk. Ptr 23 ends it without a log line; every other code
                    // is written into the summary as "fiscal error N" and setup continues.
                    run = false;

                    if (errors.Ptr != 23)
                    {
                        content.Add("fiscal error " + errors.Ptr);
                    }
                }
            }

            // The stop time is logged and darko set whichever way the loop ended, including after
            // a logged fiscal error.
            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Persists the detected serial under "fp.serial" and the current time under
            // "pos.finish", then mirrors the serial in the form.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            // Green on the detection label marks that setup reached this point.
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            // The author line depends only on the albeno field of the form.
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // A fresh Opens is handed with the collected lines to fiscal.Document; this is the
            // last printer call of the setup.
            Opens opens = new Opens();
            fiscal.Document(opens, content);

            // Closing the wait and showing the form again mirrors the start of the method, so the
            // form is visible again after success as well as after failure.
            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for Fp600, with a fixed anchor of 81000. It queries the printer to learn
        /// whether the anchor exists and creates it only if missing. It deletes codes 1 to 80999 in
        /// one ranged call and then requires exactly one record to remain. Every failure in this
        /// phase aborts, unlike the loop variants that log and continue.
        /// </summary>
        private void SetupFp600(ref bool darko)
        {
            // One value drives three things: the anchor record's code, the string passed to the
            // parser and the upper end of the delete range (codeAnchor - 1).
            int codeAnchor = 81000;
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            // First detection only feeds the "detected" log line here; the count is taken again
            // after deletion.
            Records records = new Records();
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // A failed Z report returns before the anchor check, so nothing on the printer is
            // deleted.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            Record record = new Record(codeAnchor, "Albeno", 1M, (byte)(this.tariff + 1));

            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            // Filled through ref by the query call; its contents are only interpreted by the
            // parser below.
            List<object> outs = new List<object>();
            errors = fiscal.Record(ref outs, 107, "L");
            if (errors != null)
            {
                wait.Close();
                // Aborts before any record is created or deleted if the query itself fails.
                MessageBox.Show(this, "fiscal printer - check item", "fiscal printer failed while checking if item/record exists /ptr 81000/",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            // The parser gets the fiscal object, the query output and "81000". A false result
            // means the anchor is not considered present, so it is created.
            IFiscalRecordParser parser = new FiscalRecordParser();
            if (!parser.HasRecordMaxPosition(fiscal, outs, codeAnchor.ToString()))
            {
                //create the anchor item
                errors = fiscal.Record(record, false);
                // Ptr 23 from the create call is let through; any other error stops setup before
                // deletion starts.
                if (errors != null && errors.Ptr != 23)
                {
                    wait.Close();
                    MessageBox.Show(this, "fiscal printer - deleting records", "Printer failed while creating anchor trade item /ptr 81000/",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Visible = true;
                    return;
                }
            }

            //delete the items from 1 to 80999
            errors = fiscal.Record(1, codeAnchor - 1);
            // As with anchor creation, only Ptr 23 is tolerated; other errors return with darko
            // still false.
            if (errors != null && errors.Ptr != 23)
            {
                wait.Close();
                MessageBox.Show(this, "fiscal printer - deleting records", "Printer failed while deleting trade items /ptr 1-80999/",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            //count items now
            records = new Records();
            errors = fiscal.Record(records);

            // Exactly one record must remain after the ranged delete. Any other count, such as 0
            // or 2, or a failed recount, aborts without saving configuration.
            if (errors != null || records.Count != 1)
            {
                wait.Close();
                MessageBox.Show(this, "fiscal printer - records count", "Trade items count is different than 1",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            //all items deleted
            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // Unlike the loop variants, darko is set here only after the count check passed.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Configuration and form updates happen only on the fully verified path.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            fiscal.Document(opens, content);

            // Reached only on success; each failure path above has already closed the wait and
            // restored the form.
            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for Fp100bfrs, like Fp150 but with the anchor code taken from
        /// records.Capacity instead of a fixed number. Count is raised by one when the anchor is
        /// added, and the delete walk runs only when more than one record is counted.
        /// </summary>
        private void SetupFp100bfrs(ref bool darko)
        {
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            Records records = new Records();
            // Capacity from this detection later serves as the anchor code and the walk's stop
            // bound, so this call must succeed first.
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // The Z report must succeed before the anchor is written or any record removed.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            Record record = new Record(records.Capacity, "Albeno", 1M, (byte)(this.tariff + 1));
            errors = fiscal.Record(record, false);

            // Count is raised only when the anchor was accepted. With 40 detected records this
            // makes 41, so the logged "detected" value and the progress total include the anchor.
            if (errors == null)
            {
                records.Count++;
            }

            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            bool run = true;

            int progressValue = 0;
            int lastProgress = 0;

            // Taken after the increment above, so the anchor counts toward the total.
            decimal total = records.Count;
            decimal current = 0;

            // With a Count of 1 or less the walk is skipped entirely and the method goes straight
            // to logging the stop time.
            if (records.Count > 1)
            {
                while (run)
                {
                    // Same fetch-then-delete walk as the fixed-anchor variants, but bounded by
                    // Capacity.
                    errors = fiscal.Record(record);

                    if (errors == null)
                    {
                        //last is found
                        if (record.Ptr < records.Capacity)
                        {
                            // Same truncating percent as elsewhere: with total 41, the 10th record
                            // gives (int)(10/41*100) = 24.
                            progressValue = (int)(++current / total * 100.0M);

                            if (progressValue != lastProgress)
                            {
                                wait.Update(null, null, progressValue);
                                lastProgress = progressValue;
                            }

                            // Called on the Ptr just fetched; the wait text labels this phase as
                            // deleting records.
                            fiscal.Record(record.Ptr);
                        }
                        else
                        {
                            run = false;
                        }
                    }
                    else
                    {
                        // Errors end the walk; all codes but 23 are written into the summary, and
                        // setup continues anyway.
                        run = false;

                        if (errors.Ptr != 23)
                        {
                            content.Add("fiscal error " + errors.Ptr);
                        }
                    }
                }
            }

            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // Set after the walk or after skipping it, whichever applies.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Same persistence and form updates as the other variants.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            // The summary includes the adjusted "detected" count, not the raw detection result.
            fiscal.Document(opens, content);

            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for Fp160cg: no anchor and no progress loop; every code from 1 to Capacity is
        /// deleted in one ranged call. A failure there is logged into the summary instead of
        /// aborting.
        /// </summary>
        private void SetupFp160cg(ref bool darko)
        {
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            Records records = new Records();
            // The detected Capacity sets the upper end of the ranged delete, and Count is only
            // logged.
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // A failed Z report still aborts before the ranged delete.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            // The range covers the whole capacity; Capacity 5000 gives codes 1 to 5000, so no
            // anchor record is kept.
            errors = fiscal.Record(1, records.Capacity);

            // Ptr 23 is ignored, and other codes are logged as "fiscal error N" without stopping
            // setup.
            if (errors != null && errors.Ptr != 23)
            {
                content.Add("fiscal error " + errors.Ptr);
            }

            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // darko becomes true even when a fiscal error was logged just above.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Configuration is saved after the ranged delete, whatever the logged result was.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            // The summary records any logged error, so the printed document shows whether the
            // ranged delete reported a problem.
            fiscal.Document(opens, content);

            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for Fp700cg, the same sequence as SetupFp160cg: one ranged delete from 1 to
        /// the detected Capacity, with errors other than 23 logged and not fatal.
        /// </summary>
        private void SetupFp700cg(ref bool darko)
        {
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            Records records = new Records();
            // Capacity from this call bounds the delete range below.
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            // Clears codes 1 to Capacity in one call, with no anchor and no per-record progress.
            errors = fiscal.Record(1, records.Capacity);

            // Only codes other than 23 produce a summary line; neither case stops the setup.
            if (errors != null && errors.Ptr != 23)
            {
                content.Add("fiscal error " + errors.Ptr);
            }

            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // Set after the delete attempt regardless of the logged outcome.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Persisted and shown the same way as in the other variants.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            // Last printer call, sending the collected summary lines.
            fiscal.Document(opens, content);

            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for Fp200cg, the same as SetupFp150. It adds an anchor at code 65023, then
        /// walks and removes records below it one at a time with throttled progress, logging errors
        /// other than 23.
        /// </summary>
        private void SetupFp200cg(ref bool darko)
        {
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            Records records = new Records();
            // Count from here is the progress total; unlike the Capacity variants, it is not
            // adjusted for the anchor.
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // The Z report must succeed before the anchor is sent.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            Record record = new Record(65023, "Albeno", 1M, (byte)(this.tariff + 1));
            // Sent before the walk so that a fetch eventually returns a Ptr of 65023 and ends the
            // loop.
            fiscal.Record(record, false);

            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            bool run = true;

            int progressValue = 0;
            int lastProgress = 0;

            decimal total = records.Count;
            decimal current = 0;

            // Each pass fetches, then either removes the record at the fetched Ptr or stops at the
            // anchor or on an error.
            while (run)
            {
                errors = fiscal.Record(record);

                if (errors == null)
                {
                    //last is found
                    if (record.Ptr < 65023)
                    {
                        // Truncating percent: with total 50, the 7th record gives (int)(7/50*100)
                        // = 14.
                        progressValue = (int)(++current / total * 100.0M);

                        if (progressValue != lastProgress)
                        {
                            wait.Update(null, null, progressValue);
                            lastProgress = progressValue;
                        }

                        // Removes the record at the fetched Ptr before the next fetch.
                        fiscal.Record(record.Ptr);
                    }
                    else
                    {
                        run = false;
                    }
                }
                else
                {
                    // Errors end the walk; Ptr 23 is silent, other codes are logged and setup
                    // continues.
                    run = false;

                    if (errors.Ptr != 23)
                    {
                        content.Add("fiscal error " + errors.Ptr);
                    }
                }
            }

            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // Reached however the walk ended.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Same saved keys and form updates as the other setup methods.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            // The summary document closes the printer work for this variant.
            fiscal.Document(opens, content);

            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for Fp550cg, the same as SetupFp150 and SetupFp200cg: a fixed anchor at 65023
        /// and a one-by-one delete walk below it, with throttled progress.
        /// </summary>
        private void SetupFp550cg(ref bool darko)
        {
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            Records records = new Records();
            // The detected Count becomes the progress total for the walk.
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // The walk only starts after a successful Z report.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            Record record = new Record(65023, "Albeno", 1M, (byte)(this.tariff + 1));
            // Written before the walk so the loop has a record that ends it.
            fiscal.Record(record, false);

            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            bool run = true;

            int progressValue = 0;
            int lastProgress = 0;

            // Decimal operands keep fractional percentages until the int cast.
            decimal total = records.Count;
            decimal current = 0;

            while (run)
            {
                // Fetches into the same record instance on every pass; its Ptr decides whether to
                // delete or stop.
                errors = fiscal.Record(record);

                if (errors == null)
                {
                    //last is found
                    if (record.Ptr < 65023)
                    {
                        // Pre-increment, then truncate: with total 4, the records give 25, 50, 75
                        // and 100.
                        progressValue = (int)(++current / total * 100.0M);

                        if (progressValue != lastProgress)
                        {
                            wait.Update(null, null, progressValue);
                            lastProgress = progressValue;
                        }

                        // Removes the record at the fetched Ptr.
                        fiscal.Record(record.Ptr);
                    }
                    else
                    {
                        run = false;
                    }
                }
                else
                {
                    // Any error stops the walk; only codes other than 23 appear in the summary.
                    run = false;

                    if (errors.Ptr != 23)
                    {
                        content.Add("fiscal error " + errors.Ptr);
                    }
                }
            }

            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // darko is set after the walk whichever way it ended.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Persist the serial and finish time, then update the form labels.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            // Sends the summary lines with a fresh Opens as the final printer call.
            fiscal.Document(opens, content);

            wait.Close();
            Visible = true;
        }

        /// <summary>
        /// Setup flow for FpE200, the same as SetupFp150: Z report, anchor at 65023, one-by-one
        /// delete walk below it, then configuration, report and summary.
        /// </summary>
        private void SetupFpE200(ref bool darko)
        {
            Wait wait = Wait.Show("Please wait...", "Preparing Printer Setup...", 0);

            StringCollection content = new StringCollection();

            Visible = false;

            //=============================
            //records
            //=============================
            Errors errors = null;

            Records records = new Records();
            // The detected Count is logged and used as the walk's progress total.
            errors = fiscal.Record(records);

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Record Detection Error",
                    "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(setupCaptionVersion);
            content.Add(string.Empty);
            content.Add("serial: " + detects.Serial);
            content.Add("owner: " + detects.Owner);

            //=============================
            //report
            //=============================
            wait.Update(null, "Creating Printer Report Z...", 0);
            // A failed Z report returns before any record changes.
            errors = fiscal.ReportZ();

            if (errors != null)
            {
                wait.Close();
                MessageBox.Show(this, "Report Z Error", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Visible = true;
                return;
            }

            content.Add(string.Empty);
            content.Add("REPORT Z CREATED");

            //=============================
            //record add, delete
            //=============================
            Record record = new Record(65023, "Albeno", 1M, (byte)(this.tariff + 1));
            // Sent first so that fetching eventually returns the anchor and ends the walk.
            fiscal.Record(record, false);

            wait.Update(null, "Deleting printer records...", 0);

            content.Add(string.Empty);
            content.Add("RECORD DELETE");
            content.Add("detected: " + records.Count.ToString());
            content.Add("start: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            bool run = true;

            int progressValue = 0;
            int lastProgress = 0;

            decimal total = records.Count;
            decimal current = 0;

            // Fetches, then either deletes the record at the fetched Ptr and updates progress, or
            // stops at the anchor or on an error.
            while (run)
            {
                errors = fiscal.Record(record);

                if (errors == null)
                {
                    //last is found
                    if (record.Ptr < 65023)
                    {
                        // With total 300, the 3rd record gives (int)(3/300*100) = 1 and the 2nd
                        // gives 0, so the dialog first changes at the 3rd.
                        progressValue = (int)(++current / total * 100.0M);

                        if (progressValue != lastProgress)
                        {
                            wait.Update(null, null, progressValue);
                            lastProgress = progressValue;
                        }

                        // Removes the record at the fetched Ptr before the next fetch.
                        fiscal.Record(record.Ptr);
                    }
                    else
                    {
                        run = false;
                    }
                }
                else
                {
                    // An error ends the walk; codes other than 23 go into the summary and setup
                    // carries on.
                    run = false;

                    if (errors.Ptr != 23)
                    {
                        content.Add("fiscal error " + errors.Ptr);
                    }
                }
            }

            content.Add("stop: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            // Reached after the walk however it ended.
            darko = true;

            //=============================
            //done one the printer
            //updating other stuff
            //=============================
            wait.Update(null, null, 100);

            // Same saved keys and control updates as the other setup methods.
            posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
            posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);
            textPrinterSerial.Text = detects.Serial;
            textPrinterDetected.ForeColor = Color.Green;

            //=============================
            //report
            //=============================
            fiscal.Report(true);

            content.Add(string.Empty);
            content.Add("REPORT RECORDS CREATED");

            content.Add(string.Empty);
            content.Add("author: " + (albeno ? "ALBENO" : "USER"));
            content.Add("finish: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            Opens opens = new Opens();
            // Final printer call with the collected summary lines.
            fiscal.Document(opens, content);

            wait.Close();
            Visible = true;
        }

        #region Event Handler Methodes

        /// <summary>
        /// Each of the nine agent buttons passes its own slot number, 1 to 9, and the Text of the
        /// matching check box to Request. Keep number and check box paired when adding slots.
        /// </summary>
        private void buttonAgent1_Click(object sender, EventArgs e)
        {
            Request(1, checkAgent1.Text);
        }

        private void buttonAgent2_Click(object sender, EventArgs e)
        {
            Request(2, checkAgent2.Text);
        }

        private void buttonAgent3_Click(object sender, EventArgs e)
        {
            Request(3, checkAgent3.Text);
        }

        private void buttonAgent4_Click(object sender, EventArgs e)
        {
            Request(4, checkAgent4.Text);
        }

        private void buttonAgent5_Click(object sender, EventArgs e)
        {
            Request(5, checkAgent5.Text);
        }

        private void buttonAgent6_Click(object sender, EventArgs e)
        {
            Request(6, checkAgent6.Text);
        }

        private void buttonAgent7_Click(object sender, EventArgs e)
        {
            Request(7, checkAgent7.Text);
        }

        private void buttonAgent8_Click(object sender, EventArgs e)
        {
            Request(8, checkAgent8.Text);
        }

        /// <summary>
        /// Slot 9 is the highest; no handler here passes a larger number.
        /// </summary>
        private void buttonAgent9_Click(object sender, EventArgs e)
        {
            Request(9, checkAgent9.Text);
        }

        /// <summary>
        /// Asks for confirmation using the label text plus "?", and only on Yes clears
        /// agentSystemConfigurationManager.
        /// </summary>
        private void buttonAgentClear_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes == MessageBox.Show(this, this.labelAgentClear.Text + "?", "[caption]", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                // Any exception from Clear is caught here and turned into a message box, so a
                // failure does not escape the click handler.
                try
                {
                    agentSystemConfigurationManager.Clear();
                }
                catch
                {
                    // The error text reuses the same label, so renaming the label changes both the
                    // question and the error message.
                    MessageBox.Show(this, this.labelAgentClear.Text + " Error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        #endregion
    }
}
