/*
 * Fills HTML page templates for a local web interface by replacing underscore-delimited
 * placeholder tokens such as _ElemStatus_ or _content_ with generated markup. Each public method
 * takes the raw template text plus the values to show and returns a new string. None of them
 * touches shared state. Most inserted text goes through GetHTMLletters, which turns Serbian Latin
 * and Cyrillic letters into numeric character references. The result-message methods all build one
 * sentence and hand it to GetMessage, which adds a back link to a fixed page. The log methods turn
 * LogExport lists either into an HTML table with filter dropdowns or into UTF-8 plain text for
 * download.
 */
using SYVEREL.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Albeno.HTMLGenerator
{
    /// <summary>
    /// Has no fields, so each call depends only on its arguments and the template passed in.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
		/// Shows the status page with the state and indicators of the L-PFR
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="state"></param>
		/// <param name="initialized"></param>
		/// <param name="reader_name"></param>
		/// <returns></returns>
		public static String GetInfoScreen(string txtHTML, SYVERELState state, bool initialized, string reader_name, 
                                                                bool SE_exists, bool PINentered, bool isAudit, bool isExec, int unsentReceipts,
                                                                DateTime? SE_expires,
                                                                bool audit_needed
                                      ) {
            // GetElemState returns a finished, coloured label for the state; a state it has no
            // case for yields a label with empty colour and text.
            string ElemState = GetElemState(state);
            // A missing expiry date becomes an empty string, which GetHTMLletters leaves empty, so
            // the seexp label is rendered but blank.
            string SE_expires_string = SE_expires.HasValue ? GetDateTimeDisplay((DateTime)SE_expires, true) : "";
            // Each indicator is a paragraph whose label holds a check-mark or cross-mark character
            // reference. Here a null or empty reader name gives the cross and an empty readname
            // label; otherwise the name is shown in parentheses after the text.
            string IndicatorString = "<p><label id=\"readch\">" + (string.IsNullOrEmpty(reader_name) ? "&#10060" : "&#9989;") + "</label>  Čitač kartica prepoznat <label id=\"readname\">" + (string.IsNullOrEmpty(reader_name) ? "" : "(" + reader_name + ")") + "</label></p>";
            IndicatorString += "<p><label id=\"bech\">" + (SE_exists ? "&#9989;" : "&#10060") + "</label>  Bezbednosni element prisutan </p>";
            IndicatorString += "<p><label id=\"inich\">" + (initialized ? "&#9989;" : "&#10060") + "</label>  L-PFR je inicijalizovan </p>";
            IndicatorString += "<p><label id=\"pinch\">" + (PINentered ? "&#9989;" : "&#10060") +  "</label>  PIN je unet </p>";
			IndicatorString += "<p><label id=\"audch\">" + (isAudit ? "&#9989;" : "&#10060") + "</label>  Audit podataka - u toku </p>";
			IndicatorString += "<p><label id=\"comch\">" + (isExec ? "&#9989;" : "&#10060") + "</label>  Izvršavanje komandi - u toku </p>";

			// Replacements run in sequence on the growing result, and each Replace swaps every
			// occurrence. Text inserted earlier that happens to contain a later token, for example
			// _audit_, would itself be replaced by a later step.
			string resultingHTML = txtHTML.Replace("_ElemStatus_", GetHTMLletters(ElemState));
			resultingHTML = resultingHTML.Replace("_SEexp_", "<label id=\"seexp\">" + GetHTMLletters(SE_expires_string) + "</label>");
			resultingHTML = resultingHTML.Replace("_unsent_", "<label id=\"uns\">" + GetHTMLletters(unsentReceipts.ToString()) + "</label>");
			// The indicator markup already holds entities, which are plain ASCII, so
			// GetHTMLletters only changes the Serbian letters in the labels.
			resultingHTML = resultingHTML.Replace("_indikatori_", GetHTMLletters(IndicatorString));
            // When no audit is needed the h3 is still emitted with empty text, so the element with
            // id audit is present on the page in both cases.
            string AuditString = "<p><h3 id=\"audit\" style=\"color:red\">" + (audit_needed ? "  Ukupan iznos prodaje i povraćaja prešao je 75% BE limita!  " : "") + "</h3></p>";
            resultingHTML = resultingHTML.Replace("_audit_", GetHTMLletters(AuditString));

			return resultingHTML;
        }

		/// <summary>
		/// Shows the PIN entry page, or a message if the PIN cannot be entered
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="notInRightStatus"></param>
		/// <param name="alreadyEntered"></param>
		/// <returns></returns>
		public static String GetPINchangeScreen(string txtHTML, bool notInRightStatus, bool alreadyEntered)
		{
			string message = "";
			string resulting_txtHTML = "";

			// The non-short-circuit | evaluates both flags but gives the same result as ||. If
			// both are true, the not-in-right-status message wins because it is checked first.
			if (notInRightStatus | alreadyEntered)
			{
				if (notInRightStatus)

					message = "Unos PIN-a nije moguć. L-PFR nije u odgovarajućem statusu.";
				else
				if (alreadyEntered)
					message = "PIN je već unet.";

				resulting_txtHTML = txtHTML.Replace("_content_", GetHTMLletters($"{message}"));
			}
			else
			{ 
				// With neither flag set the template is returned unchanged, so any _content_ token
				// in it reaches the output as written.
				resulting_txtHTML = txtHTML;
			}

			return resulting_txtHTML;
		}

        /// <summary>
        /// Prikazuje stranicu za Bezbednosni element
        /// </summary>
        /// <param name="txtHTML"></param>
        /// <param name="SE_ExpDateTime"></param>
        /// <param name="Company"></param>
        /// <param name="TIN"></param>
        /// <param name="JID"></param>
        /// <param name="BusinessUnit"></param>
        /// <param name="Adress"></param>
        /// <param name="Municipality"></param>
        /// <param name="SE_Limit"></param>
        /// <param name="lastInvoice"></param>
        /// <param name="APIURL"></param>
        /// <returns></returns>
        public static String GetSElementScreen(string txtHTML, DateTime? SE_ExpDateTime, string Company, string TIN, string JID, string BusinessUnit, string Adress, string Municipality, decimal SE_Limit, string lastInvoice, string APIURL, decimal SE_Used, decimal SE_UsedPct)
        {
            string resultingHTML = "";

            // Every value is wrapped in a label with its own id. A null or empty value gives an
            // empty label, because GetHTMLletters returns "" for it.
            resultingHTML = txtHTML.Replace("_user_", "<label id=\"sebn\">" + GetHTMLletters(Company) + "</label>");
            resultingHTML = resultingHTML.Replace("_JID_", "<label id=\"seuid\">" + GetHTMLletters(JID) + "</label>");
			resultingHTML = resultingHTML.Replace("_PU_", "<label id=\"seloc\">" + GetHTMLletters(BusinessUnit) + "</label>");
			resultingHTML = resultingHTML.Replace("_PIB_", "<label id=\"setin\">" + GetHTMLletters(TIN) + "</label>");
			resultingHTML = resultingHTML.Replace("_Adr_", "<label id=\"seadr\">" + GetHTMLletters(Adress) + "</label>");
			resultingHTML = resultingHTML.Replace("_Ops_", "<label id=\"sedst\">" + GetHTMLletters(Municipality) + "</label>");
			// The "#0.00" format keeps at least one integer digit and exactly two decimals, so
			// 1234.5 becomes "1234.50" and 0.456 becomes "0.46". The decimal separator follows the
			// current culture.
			resultingHTML = resultingHTML.Replace("_Limit_", "<label id=\"selim\">" + GetHTMLletters(SE_Limit.ToString("#0.00")) + "</label>");
			// The amount and percentage share one label; SE_Used 750 and SE_UsedPct 75 render as
			// "750.00 (75.00%)".
			resultingHTML = resultingHTML.Replace("_Used_", "<label id=\"seused\">" + GetHTMLletters(SE_Used.ToString("#0.00") + " (" + SE_UsedPct.ToString("#0.00") + "%)") + "</label>");
			resultingHTML = resultingHTML.Replace("_dok_", "<label id=\"sedok\">" + GetHTMLletters(lastInvoice) + "</label>");
            // Uses the same date-and-time format as the status page, and is blank when no expiry
            // is known.
            resultingHTML = resultingHTML.Replace("_SEexp_", "<label id=\"seexp\">" + GetHTMLletters(SE_ExpDateTime.HasValue ? GetDateTimeDisplay((DateTime)SE_ExpDateTime, true) : "") + "</label>");
			resultingHTML = resultingHTML.Replace("_Api_", "<label id=\"seenv\">" + GetHTMLletters(APIURL) + "</label>");

            return resultingHTML;
		}

		/// <summary>
		/// Prikazuje stranicu za stranicu sa informacijama o L-PFR serveru
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="SW_version"></param>
		/// <param name="HW_version"></param>
		/// <param name="MRC"></param>
		/// <param name="UserDeviceName"></param>
		/// <param name="revision"></param>
		/// <returns></returns>
		public static String GetAboutScreen(string txtHTML, string SW_version, string HW_version, string MRC, string UserDeviceName, string revision)
        {
            string resultingHTML = "";

            // The About page uses plain replacements without label wrappers, each value passed
            // through GetHTMLletters.
            resultingHTML = txtHTML.Replace("_verS_", GetHTMLletters(SW_version));
            resultingHTML = resultingHTML.Replace("_verH_", GetHTMLletters(HW_version));
			resultingHTML = resultingHTML.Replace("_SN_", GetHTMLletters(MRC));
			// A null or empty device name removes the token. Otherwise the name is put in
			// parentheses and inserted without going through GetHTMLletters.
			resultingHTML = resultingHTML.Replace("_UDN_", (UserDeviceName == null || UserDeviceName == "") ? "" : "(" + UserDeviceName + ")");			
			resultingHTML = resultingHTML.Replace("_revision_", GetHTMLletters(revision));

			return resultingHTML;
        }

        /// <summary>
        /// If the boot screen is loaded, steps of the application startup are displayed
        /// </summary>
        /// <param name="txtHTML"></param>
        /// <param name="Header"></param>
        /// <param name="steps"></param>
        /// <returns></returns>
        public static String GetBootScreen(string txtHTML, string Header, List<string> steps)
        {
            // Each boot step becomes its own paragraph in list order; an empty list replaces
            // _steps_ with nothing.
            string bootHeaderStr = GetElemSteps(steps);
            string resultingHTML = "";

            resultingHTML = txtHTML.Replace("_steps_", GetHTMLletters(bootHeaderStr));
            resultingHTML = resultingHTML.Replace("_header_", GetHTMLletters(Header));

            return resultingHTML;
        }

        /// <summary>
        /// Builds the log viewer: one table row per LogExport, hour and minute dropdowns for the
        /// from/to filter, the level dropdown preselected, and the date field filled from the
        /// parser.
        /// </summary>
        public static String GetLogScreen(string txtHTML, List<LogExport> lista, URLparser parser)
        {
            string resultingHTML = "";
            string tabela = "";

            string levelParam = parser.levelParam;
            DateTime d1Param = parser.d1Param;

            resultingHTML = txtHTML;

            string tr = "";
            foreach (LogExport le in lista)
            {
                // Level, Logger and Message go through WebUtility.HtmlEncode so characters such as
                // < and & in log text show as text. Id and Date are numbers and a
                // culture-formatted date and are inserted directly.
                tr = "<tr>";
                tr += "<td>" + le.Id.ToString() + "</td>";
                tr += "<td>" + le.Date.ToString() + "</td>";
                tr += "<td>" + WebUtility.HtmlEncode(le.Level) + "</td>";
                tr += "<td>" + WebUtility.HtmlEncode(le.Logger) + "</td>";
                tr += "<td>" + WebUtility.HtmlEncode(le.Message) + "</td>";
                tr += "</tr>";

                tabela = tabela + tr;
            }

            string optionHF = "";
            string optionHT = "";
            // Produces 24 options, 00 to 23, for both the from-hour and to-hour selects. An option
            // is marked selected when its number equals parser.satiod or parser.satido; for
            // example 7 is written as value "07". A parser value outside 0–23 leaves no option
            // selected.
            for (int i = 0; i < 24; i++)
            {
                optionHF = optionHF + "<option value=\"" + i.ToString().PadLeft(2, '0') + "\" " + (parser.satiod == i ? "selected" : "") + ">" + i.ToString().PadLeft(2, '0') + "</option>";
                optionHT = optionHT + "<option value=\"" + i.ToString().PadLeft(2, '0') + "\" " + (parser.satido == i ? "selected" : "") + ">" + i.ToString().PadLeft(2, '0') + "</option>";
            }

            string optionMF = "";
            string optionMT = "";
            // Same as the hour loop but with 60 options, 00 to 59, matched against parser.minutiod
            // and parser.minutido.
            for (int i = 0; i < 60; i++)
            {
                optionMF = optionMF + "<option value=\"" + i.ToString().PadLeft(2, '0') + "\" " + (parser.minutiod == i ? "selected" : "") + ">" + i.ToString().PadLeft(2, '0') + "</option>";
                optionMT = optionMT + "<option value=\"" + i.ToString().PadLeft(2, '0') + "\" " + (parser.minutido == i ? "selected" : "") + ">" + i.ToString().PadLeft(2, '0') + "</option>";
            }

            // An empty level or "ALL" leaves the template's level dropdown as it is. Any other
            // level is preselected by finding ">" followed by the encoded level and inserting "
            // selected" before the ">". For example, ">ERROR" becomes " selected>ERROR". This runs
            // before the table is inserted, so log rows that contain the same text are not touched
            // by it.
            if (levelParam != "ALL" && !string.IsNullOrEmpty(levelParam))
            {
                string encodedLevel = WebUtility.HtmlEncode(levelParam);
                resultingHTML = resultingHTML.Replace(">" + encodedLevel, " selected>" + encodedLevel);
            }

            // The date goes in as year-month-day, the value format an HTML date input expects.
            resultingHTML = resultingHTML.Replace("_datum_", GetDateFormatPicker(d1Param));
            resultingHTML = resultingHTML.Replace("_optionHF_", optionHF);
            resultingHTML = resultingHTML.Replace("_optionMF_", optionMF);
            resultingHTML = resultingHTML.Replace("_optionHT_", optionHT);
            resultingHTML = resultingHTML.Replace("_optionMT_", optionMT);            

            // The table is added last and passed through GetHTMLletters. Entities produced by
            // HtmlEncode are ASCII and come through unchanged.
            resultingHTML = resultingHTML.Replace("_Tabelica_", GetHTMLletters(tabela));

            return resultingHTML;
        }

        /// <summary>
        /// Writes each entry as one "\n"-terminated text line with fixed-width columns and returns
        /// it as UTF-8 bytes. GetBytes adds no byte-order mark.
        /// </summary>
        public static byte[] GetLogExportData(List<LogExport> lista, URLparser parser)
        {
            byte[] resultingData;

            string levelParam = parser.levelParam;
            DateTime d1Param = parser.d1Param;

            string txt = "";
            foreach (LogExport le in lista)
            {
                // Id is padded to 10 characters, Date to 25, Level to 10 and Logger to 34. For
                // example, Id 5 becomes "5" plus nine spaces. PadRight never truncates, so a
                // longer value pushes the later columns right. " Error: " and the exception text
                // are appended only when Exception is non-empty.
                txt = txt + le.Id.ToString().PadRight(10, ' ') + le.Date.ToString().PadRight(25, ' ') + le.Level.PadRight(10, ' ') + le.Logger.PadRight(34, ' ') + " Message: " + le.Message + (string.IsNullOrEmpty(le.Exception) ? "" : (" Error: " + le.Exception)) + "\n";
            }

            resultingData = System.Text.Encoding.UTF8.GetBytes(txt);

            return resultingData;
        }

        /// <summary>
        /// Shows a message on the screen with a link back to the given page
        /// </summary>
        /// <param name="txtHTML"></param>
        /// <param name="msg"></param>
        /// <param name="url_povratak"></param>
        /// <returns></returns>
        public static String GetMessage(string txtHTML, string msg, string url_povratak)
        {
			// msg is placed in the paragraph as given, so callers may pass markup. GetHTMLletters
			// then runs over the whole message and link together.
			string MessageStr = "<p>" + msg + "</p>";
			// The return URL is HTML-encoded because it sits inside the href attribute; the link
			// text and inline style are fixed.
			string GoBackStr = "<br/><a style=\"border:none; text-decoration:none; background-color:#ec2227; color:#e8eaee; font-weight:bold; padding:10px;\" href=\"" + WebUtility.HtmlEncode(url_povratak) + "\">Nazad</a>";
			string resultingHTML = txtHTML.Replace("_content_", GetHTMLletters(MessageStr + GoBackStr));

			return resultingHTML;
        }

        /// <summary>
        /// If the form is submitted (date and time is entered), this message appears on the screen
        /// </summary>
        /// <param name="txtHTML"></param>
        /// <param name="successful"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static String GetClockCalibMessage(string txtHTML, bool successful, string message)
        {
            // Every result-message helper follows this pattern: a fixed success sentence, or a
            // failure sentence with the caller's error text appended, shown through GetMessage
            // with a back link to the page the action came from.
            string msg = successful ? "Uspešno ste pokrenuli usklađivanje lokalnog vremena sa serverom." : "Usklađivanje vremena nije započeto. Greška: " + message;
            string resultingHTML = GetMessage(txtHTML, msg, "/SettingsScreen");

            return resultingHTML;
        }

		/// <summary>
		/// If the form is submitted (command execution), this message appears on the screen
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="successful"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static String GetExecCommandMessage(string txtHTML, bool successful, string message, string drive)
		{
			string msg = successful ? "Uspešno ste pokrenuli izvršavanje komandi sa eksternog uređaja. Pogledajte rezultate na uređaju." : "Izvršavanje komandi nije započeto. Greška: " + message;
			// The drive name is escaped as one path segment. A null drive becomes "", giving a
			// back link of "/CommandPage/".
			string resultingHTML = GetMessage(txtHTML, msg, "/CommandPage/" + Uri.EscapeDataString(drive ?? ""));

			return resultingHTML;
		}

		/// <summary>
		/// If the form is submitted (transfer receipts to external disk), this message appears on the screen
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="successful"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static String GetTransferReceiptsMessage(string txtHTML, bool successful, string message, string drive)
		{
			// Returns to the same command page for the chosen drive as the command-execution
			// message does.
			string msg = successful ? "Uspešno ste pokrenuli slanje neposlatih računa na eksterni disk. Pogledajte rezultate na uređaju." : "Slanje neposlatih računa na eksterni disk nije započeto. Greška: " + message;
			string resultingHTML = GetMessage(txtHTML, msg, "/CommandPage/" + Uri.EscapeDataString(drive ?? ""));

			return resultingHTML;
		}

		/// <summary>
		/// If the form is submitted (PIN is entered), this message appears on the screen
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="successful"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static String GetInsertPINMessage(string txtHTML, bool successful, string message)
        {
            // After PIN entry the back link goes to the site root rather than the settings page.
            string msg = successful ? "Uspešno ste uneli PIN." : "PIN nije unet. Greška: " + message;
            string resultingHTML = GetMessage(txtHTML, msg, "/");

            return resultingHTML;
        }

        /// <summary>
        /// If the form is submitted (reader and card), this message appears on the screen
        /// </summary>
        /// <param name="txtHTML"></param>
        /// <param name="successful"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static String GetChangeReaderMessage(string txtHTML, bool successful, string message)
        {

			// Reader/card, port and timeout changes all return to /SettingsScreen, and their
			// success text asks for a restart.
			string msg = successful ? "Uspešno ste promenili čitač i karticu. Restartujte L-PFR da bi promene postale aktuelne." : "Čitač i kartica nisu promenjeni. Greška: " + message;
            string resultingHTML = GetMessage(txtHTML, msg, "/SettingsScreen");

            return resultingHTML;
        }

        /// <summary>
        /// If the form is submitted (Port), this message appears on the screen
        /// </summary>
        /// <param name="txtHTML"></param>
        /// <param name="successful"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static String GetChangePortMessage(string txtHTML, bool successful, string message)
        {
			string msg = successful ? "Uspešno ste promenili port. Restartujte L-PFR da bi promene postale aktuelne." : "Port nije promenjen. Greška: " + message;
            string resultingHTML = GetMessage(txtHTML, msg, "/SettingsScreen");

            return resultingHTML;
        }

		/// <summary>
		/// If the form is submitted (Activate Licence), this message appears on the screen
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="successful"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static String GetActivateLicenceMessage(string txtHTML, bool successful, string message)
		{
			// Licence activation also returns to /SettingsScreen, but its success text does not
			// ask for a restart.
			string msg = successful ? "Uspešno ste aktivirali licencu!" : "Licenca nije aktivirana. Greška: " + message;
			string resultingHTML = GetMessage(txtHTML, msg, "/SettingsScreen");

			return resultingHTML;
		}

		/// <summary>
		/// If the form is submitted (Timeout), this message appears on the screen
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <param name="successful"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static String GetChangeTimeoutMessage(string txtHTML, bool successful, string message)
        {
			string msg = successful ? "Uspešno ste promenili period slanja podataka ka poreskoj upravi. Restartujte L-PFR da bi promene postale aktuelne." : "Period slanja podataka ka poreskoj upravi nije promenjeno. Greška: " + message;
            string resultingHTML = GetMessage(txtHTML, msg, "/SettingsScreen");

            return resultingHTML;
        }

        public static String GetLogClearMessage(string txtHTML, bool successful, string message)
        {
			// Clearing old logs links back to /Log/init rather than to a settings page.
			string msg = successful ? "Uspešno ste obrisali sve logove starije od 30 dana." : "Brisanje logova starijih od 30 dana nije uspelo. Greška: " + message;
			string resultingHTML = GetMessage(txtHTML, msg, "/Log/init");

			return resultingHTML;
        }

		/// <summary>
		/// Fills the external-drive command page: the unsent-receipt count, the recognised drive, a
		/// select of the drives passed in, and the drive that is treated as picked.
		/// </summary>
		public static string GetCommandPage(string txtHTML, string drive, string recog_drive, int uns_receiptcnt, List<DirectoryInfo> drives)
		{
            // The value "init" stands for no explicit choice and means "use the recognised drive",
            // so later comparisons match against recog_drive.
            if (drive == "init")
            	drive = recog_drive;

			string resultingHTML = txtHTML.Replace("_unsent_", "<label id=\"unscm\">" + uns_receiptcnt.ToString() + "</label>");

			// The recognised drive letter is shown as a root path, so "E" is displayed as "E:\".
			resultingHTML = resultingHTML.Replace("_ExistingDrive_", recog_drive + ":\\");

			string driveoptions = "";
			string pickeddrive = "";
			string drv = "";
			foreach (DirectoryInfo di in drives)
			{
				// The option value is the first character of the directory name, so "D:\" gives
				// "D".
				drv = di.Name.Substring(0, 1);
				// The first drive in the list becomes the pick unless a later one matches the
				// requested drive. For example, with C, D and E and drive "D", C is taken first
				// and then replaced by D; E changes nothing. With no match the first drive stays
				// picked.
				if (pickeddrive == "" || (drv == drive))
					pickeddrive = drv;

				driveoptions += "<option value=\"" + drv + "\" " + (drv == drive ? " selected" : "") + ">" + di.Name + "</option>";
			}

			// An empty drive list leaves nothing picked, and "NA" is written in place of a letter.
			pickeddrive = pickeddrive == "" ? "NA" : pickeddrive;

			resultingHTML = resultingHTML.Replace("_driveoptions_", driveoptions);
			resultingHTML = resultingHTML.Replace("_PickedDrive_", pickeddrive);

			return resultingHTML;
		}

		/// <summary>
		/// Get settings screen
		/// </summary>
		/// <param name="txtHTML"></param>
		/// <returns></returns>
		public static String GetSettingsScreen(string txtHTML, string defaultReader, List<string> readers, int defaultPort, int defaultTimeout, List<string> adrese, bool has_connection, string server_timecalib, bool Licenced, string LicenseExpiryDate, string proxyPath)
        {
            // Builds the reader select from the list of reader names.
            string readeroptions = "";
            foreach (string reader in readers)
            {
                // When no default reader is set, the first reader in the list becomes the default
                // and is marked selected. A null default is not "", so it never takes this branch.
                if (defaultReader == "")
                    defaultReader = reader;

                readeroptions += "<option value=\"" + reader + "\" " + (defaultReader == reader ? " selected" : "") + ">" + reader + "</option>";
            }

            string resultingHTML = txtHTML.Replace("_PickedReader_", GetHTMLletters(defaultReader));
			resultingHTML = resultingHTML.Replace("_readeroptions_", GetHTMLletters(readeroptions));
			resultingHTML = resultingHTML.Replace("_EnteredPort_", GetHTMLletters(defaultPort.ToString()));

			string ip_lista = "";
			// Each address is followed by a line break, so an empty list inserts nothing.
			foreach (string adresa in adrese)
			{
				ip_lista = ip_lista + adresa + "<br/>";
			}
			resultingHTML = resultingHTML.Replace("_adrese_", GetHTMLletters(ip_lista));

			// The "Proxy:" prefix is added only for a non-blank path. A null or empty path then
			// becomes "" in GetHTMLletters, and whitespace is inserted as it is.
			if (!string.IsNullOrWhiteSpace(proxyPath))
			{
				proxyPath = "Proxy:" + proxyPath;
			}
            resultingHTML = resultingHTML.Replace("_proxy_", GetHTMLletters(proxyPath));


            // The time server name is always shown. Without a connection only an explanatory
            // sentence follows and no calibration button is rendered.
            string time_calib_msg = has_connection ? "Ako ste sigurni da želite da uskladite lokalno vreme sa serverom pritisnite taster." : "Nema konekcije. Operacija nije dostupna.";
            string server_name = "<p>Server za usklađivanje vremena: " + server_timecalib + "</p>";
			string input = "<p>" + time_calib_msg + "</p>";
			string submit = has_connection ? "<p><a style=\"border:none; text-decoration:none; background-color:#ec2227; color:#e8eaee; font-weight: bold; padding: 10px;\" href=\"/ClockCalibration\"> Uskladi vreme </a></p>" : "";
            
            resultingHTML = resultingHTML.Replace("_clock_", GetHTMLletters(server_name + input + submit));

			// Both licence variants link to /Licencing with id lic. Only the licensed variant
			// shows the expiry date, inserted as the caller formatted it.
			string licence_message = Licenced ? "<strong>Licenca aktivirana! Datum isteka licence: " + LicenseExpiryDate + "</strong><br/><br/><a id=\"lic\" style=\"border:none; text-decoration:none; background-color:#ec2227; color:#e8eaee; font-weight: bold; padding: 10px;\" href=\"/Licencing\"> Osvežavanje licence </a>"
				: "<strong>Licenca nije aktivirana.</strong><br/><br/><a id=\"lic\" style=\"border:none; text-decoration:none; background-color:#ec2227; color:#e8eaee; font-weight: bold; padding: 10px;\" href=\"/Licencing\"> Aktivacija licence </a>";

			resultingHTML = resultingHTML.Replace("_licence_", GetHTMLletters(licence_message));

			return resultingHTML;
        }

		/// <summary>
		/// Wraps each boot step in its own paragraph, keeping list order; no encoding is done here
		/// because GetBootScreen encodes the joined result.
		/// </summary>
		private static String GetElemSteps(List<string> steps)
		{
			string result = "";

			foreach(string step in steps)
			{
				result += "<p>" + step + "</p>";
			}

			return result;
		}

        /// <summary>
        /// Maps each handled state to a text colour and a status word inside a bold label with id
        /// state. The background is transparent in every case. A state with no case leaves all
        /// three strings empty.
        /// </summary>
        private static String GetElemState(SYVERELState state)
        {
            string color = ""; //stanje boje texta zavisi od statusa
            string backcolor = "";
            string status = "";
            switch (state)
            {
                case SYVERELState.online: //zelena 
                    color = "#19a746";
                    backcolor = "transparent";
                    status = "AKTIVAN";
                    break;

                case SYVERELState.initializing:
                    color = "#f3e722";
                    backcolor = "transparent";
                    status = "STARTUJE SE";
                    break;

                case SYVERELState.inactive: //crvena 
                    color = "#f90b0b";
                    backcolor = "transparent";
                    status = "NEAKTIVAN";
                    break;

				case SYVERELState.locked: //crvena 
                    color = "#f90b0b";
                    backcolor = "transparent";
                    status = "ZAKLJUČAN";
                    break;

                case SYVERELState.offline: //crna
                    color = "black";
                    backcolor = "transparent";
                    status = "UGAŠEN";
                    break;

                case SYVERELState.invalid: //narandzasta
                    color = "#ffa500";
                    backcolor = "transparent";
                    status = "BLOKIRANA FISKALIZACIJA";
                    break;

            }
            // The status word is encoded here, so "ZAKLJUČAN" gets an entity for Č. Encoding the
            // returned label again in GetInfoScreen changes nothing, because the result is already
            // ASCII.
            return "<label id=\"state\" style = \"background-color:" + backcolor + ";color:" + color + "\"><strong>" + GetHTMLletters(status) +"</strong></label>";
        }

        /// <summary>
        /// Replaces each Serbian Latin letter with a diacritic and each Serbian Cyrillic letter
        /// with its decimal numeric character reference; for example, "Č" becomes "&amp;#268;". A
        /// null or empty input returns "". All other characters, markup included, are left as they
        /// are, which lets whole tag fragments be run through it. The output has none of the
        /// replaced letters left, so a second pass changes nothing.
        /// </summary>
        private static string GetHTMLletters(string word)
        {
            if (string.IsNullOrEmpty(word))
                return "";

            // Latin letters with diacritics, upper and lower case in pairs.
            word = word.Replace("Ć", "&#262;");
            word = word.Replace("ć", "&#263;");
            word = word.Replace("Č", "&#268;");
            word = word.Replace("č", "&#269;");
            word = word.Replace("Đ", "&#272;");
            word = word.Replace("đ", "&#273;");
            word = word.Replace("Š", "&#352;");
            word = word.Replace("š", "&#353;");
            word = word.Replace("Ž", "&#381;");
            word = word.Replace("ž", "&#382;");
            // Cyrillic alphabet, each uppercase letter followed by its lowercase form.
            word = word.Replace("А", "&#1040;");
            word = word.Replace("а", "&#1072;");
            word = word.Replace("Б", "&#1041;");
            word = word.Replace("б", "&#1073;");
            word = word.Replace("В", "&#1042;");
            word = word.Replace("в", "&#1074;");
            word = word.Replace("Г", "&#1043;");
            word = word.Replace("г", "&#1075;");
            word = word.Replace("Д", "&#1044;");
            word = word.Replace("д", "&#1076;");
            word = word.Replace("Ђ", "&#1026;");
            word = word.Replace("ђ", "&#1106;");
            word = word.Replace("Е", "&#1045;");
            word = word.Replace("е", "&#1077;");
            word = word.Replace("Ж", "&#1046;");
            word = word.Replace("ж", "&#1078;");
            word = word.Replace("З", "&#1047;");
            word = word.Replace("з", "&#1079;");
            word = word.Replace("И", "&#1048;");
            word = word.Replace("и", "&#1080;");
            word = word.Replace("Ј", "&#1032;");
            word = word.Replace("ј", "&#1112;");
            word = word.Replace("К", "&#1050;");
            word = word.Replace("к", "&#1082;");
            word = word.Replace("Л", "&#1051;");
            word = word.Replace("л", "&#1083;");
            word = word.Replace("Љ", "&#1033;");
            word = word.Replace("љ", "&#1113;");
            word = word.Replace("М", "&#1052;");
            word = word.Replace("м", "&#1084;");
            word = word.Replace("Н", "&#1053;");
            word = word.Replace("н", "&#1085;");
            word = word.Replace("Њ", "&#1034;");
            word = word.Replace("њ", "&#1114;");
            word = word.Replace("О", "&#1054;");
            word = word.Replace("о", "&#1086;");
            word = word.Replace("П", "&#1055;");
            word = word.Replace("п", "&#1087;");
            word = word.Replace("Р", "&#1056;");
            word = word.Replace("р", "&#1088;");
            word = word.Replace("С", "&#1057;");
            word = word.Replace("с", "&#1089;");
            word = word.Replace("Т", "&#1058;");
            word = word.Replace("т", "&#1090;");
            word = word.Replace("Ћ", "&#1035;");
            word = word.Replace("ћ", "&#1115;");
            word = word.Replace("У", "&#1059;");
            word = word.Replace("у", "&#1091;");
            word = word.Replace("Ф", "&#1060;");
            word = word.Replace("ф", "&#1092;");
            word = word.Replace("Х", "&#1061;");
            word = word.Replace("х", "&#1093;");
            word = word.Replace("Ц", "&#1062;");
            word = word.Replace("ц", "&#1094;");
            word = word.Replace("Ч", "&#1063;");
            word = word.Replace("ч", "&#1095;");
            word = word.Replace("Џ", "&#1039;");
            word = word.Replace("џ", "&#1119;");
            word = word.Replace("Ш", "&#1064;");
            word = word.Replace("ш", "&#1096;");

            return word;
        }

        /// <summary>
        /// Builds year-month-day with two-digit month and day, so month 3 becomes "03". The year is
        /// written unpadded.
        /// </summary>
        private static String GetDateFormatPicker(DateTime d)
        {
            string returnString;

            string d1_day = d.Day.ToString().PadLeft(2, '0');
            string d1_month = d.Month.ToString().PadLeft(2, '0');
            string d1_year = d.Year.ToString();

            returnString = d1_year + "-" + d1_month + "-" + d1_day;

            return returnString;
        }

        /// <summary>
        /// Builds day.month.year, optionally followed by hour:minute:second. Every part except the
        /// year is padded to two digits, and Hour gives 24-hour time, so day 5 becomes "05" and
        /// hour 9 becomes "09".
        /// </summary>
        private static String GetDateTimeDisplay(DateTime d, bool displayTime)
        {
            string returnString;

            string d1_day = d.Day.ToString().PadLeft(2, '0');
            string d1_month = d.Month.ToString().PadLeft(2, '0');
            string d1_year = d.Year.ToString();
            string d1_hour = d.Hour.ToString().PadLeft(2, '0');
            string d1_minute = d.Minute.ToString().PadLeft(2, '0');
            string d1_second = d.Second.ToString().PadLeft(2, '0');

            if (displayTime)
                returnString = d1_day + "." + d1_month + "." + d1_year  + " " + d1_hour + ":" + d1_minute + ":" + d1_second;
            else
                returnString = d1_day + "." + d1_month + "." + d1_year;


            return returnString;
        }
    }
}
