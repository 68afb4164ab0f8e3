/*
 * Builds the lines of a non-fiscal card-payment close-of-day slip from a terminal response. For an
 * original slip, the constructor works out the start of the period. It uses the stored setup value
 * first, then the newest close-of-day log row in the database, then the response's own transaction
 * date. It then stores the current transaction date as the start of the next period. A copy skips
 * all of this and prints only the response date. PrintSlip adds company data, batch and terminal
 * IDs, a block for each acquirer and a bold grand-total line, all laid out for a fixed 30-column
 * width.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;

using Albeno.Pos.Formats;
using Albeno.Pos.SCO;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    internal class NonFiscalPrintBullCloseDay : INonFiscalPrintManager
    {
        /// <summary>
        /// Setup key holding the date of the last close of day, which becomes the start of the next
        /// slip's period.
        /// </summary>
        private const string closeDayTag = "eft.CloseDayLast";

        /// <summary>
        /// Returns the DatumVreme of the most recently inserted header row, ordered by D_Ins.
        /// </summary>
        private const string xSqlCloseDayLastLogs =
            @"select top 1 DatumVreme from hubie_pos.dbo.posTr_PosTerminalKrajDanaZaglavlje order by D_Ins desc";

        private readonly string closeDayLast;
        private bool copy;
        private Host host;
        private IFormatStringPad formatStringPad;
        private AuthorizationReponse response;
        private List<TotalV3> currentTotals;
        /// <summary>
        /// The column splits used below (15+15, 10+20, 12+18) each add up to this width.
        /// </summary>
        private int paperWidth = 30;
        private string currency;

        internal NonFiscalPrintBullCloseDay(Host host, AuthorizationReponse response, string currency, bool copy)
        {
            this.host = host;
            this.formatStringPad = new FormatStringPad();
            this.response = response;
            this.currency = currency;
            this.copy = copy;

            // Copies neither read nor update the stored date, so closeDayLast stays null for them;
            // it is only printed on the non-copy branch.
            if (!copy)
            {
                string closeDay = GetCloseDayLast();
                if (string.IsNullOrEmpty(closeDay))
                {
                    closeDay = response.TransactionDate;
                }
                closeDayLast = string.Format("od: {0}", Converter.Convert2Datum(closeDay).ToString("dd.MM.yyyy HH:mm:ss"));
                // The stored value is read before it is overwritten; in the reverse order the
                // period would start at its own end date.
                Setup.SetValueCustom(closeDayTag, response.TransactionDate, 1);
            }
        }

        /// <summary>
        /// Returns the setup value as stored, or the database value reformatted as dd.MM.yyyy
        /// HH:mm:ss. A null scalar or any query exception gives an empty string, which makes the
        /// constructor fall back to the response date.
        /// </summary>
        private string GetCloseDayLast()
        {
            // od setup-a
            string result = Setup.Get(closeDayTag, string.Empty);

            if (string.IsNullOrEmpty(result))
            {
                // od log-a u bazi
                SqlConnection poscon = new SqlConnection(host.ConnectionString);
                // The connection is only used to read the DataSource from the connection string;
                // it is not opened here.
                IVratiPodatakExecuteTextWebServiceGenerator queryInvoker = new VratiPodatakExecuteTextSql(poscon.DataSource);
                try
                {
                    object scalarResult = queryInvoker.VratiPodatakExecuteText(xSqlCloseDayLastLogs);
                    result = (scalarResult == null) ? string.Empty : Converter.Convert2Datum(scalarResult).ToString("dd.MM.yyyy HH:mm:ss");
                }
                catch (Exception e)
                {
                    Logger.Log.Error("Exception has been caught on NonFiscalPrintBullCloseDay header constructor. (GetCloseDayLast)", e);
                    result = string.Empty;
                }
            }
            Logger.Log.Info("Getting buffer on GetCloseDayLast; date header:" + result);

            return result;
        }

        #region INonFiscalPrintManager Members

        public StringCollection PrintSlip(int brojSlipa)
        {
            // A missing response gives null rather than an empty collection, so callers must check
            // for null.
            if (response == null)
            {
                return null;
            }
            Logger.Log.Info("NonFiscalPrintBullCloseDay -- Print slip /generate/");
            CompanyData company = null;
            try
            {
                // preuzmi iz kase
                company = host.GetCompany;
                if (company == null)
                {
                    company = new CompanyData();
                    company.InitEmpty();
                    host.GetCompanyData(host.PosNumber, company);
                }
            }
            catch (Exception ex)
            {
                company = new CompanyData();
                company.Name = string.Empty;
                company.DepartmentName = string.Empty;
                company.DepartmentAddress = string.Empty;
                company.DepartmentCity = string.Empty;
                Logger.Log.Info("#error on NonFiscalPrintBullCloseDay# /CompanyData/" + ex.Message);
            }

            StringCollection slipLines = new StringCollection();
            slipLines.Add(formatStringPad.CenterString("PLATNE KARTICE", paperWidth));
            slipLines.Add(formatStringPad.CenterString("ZAKLJUCAK PROMETA", paperWidth));
            slipLines.Add(new string('=', paperWidth));

            // Each company field is cut to 30 characters before centring, so it cannot overflow
            // the paper width.
            slipLines.Add(formatStringPad.CenterString(TrimString(company.Name, 30), paperWidth));
            slipLines.Add(formatStringPad.CenterString(TrimString(company.DepartmentName, 30), paperWidth));
            slipLines.Add(formatStringPad.CenterString(TrimString(company.DepartmentAddress, 30), paperWidth));
            slipLines.Add(formatStringPad.CenterString(TrimString(company.DepartmentCity, 30), paperWidth));
            if (copy)
            {
                slipLines.Add(formatStringPad.CenterString(string.Format("na dan: {0}",
                    Converter.Convert2Datum(response.TransactionDate).ToString("dd.MM.yyyy HH:mm:ss")), paperWidth));
            }
            else
            {
                slipLines.Add(formatStringPad.CenterString(closeDayLast, paperWidth));
                slipLines.Add(formatStringPad.CenterString(string.Format("do: {0}",
                    Converter.Convert2Datum(response.TransactionDate).ToString("dd.MM.yyyy HH:mm:ss")), paperWidth));
            }
            slipLines.Add(new string(' ', paperWidth));

            // The BID label is left-aligned in 15 columns and the TID label is right-aligned in
            // 15. Alignment pads but does not truncate, so longer IDs make the line wider than 30.
            slipLines.Add(string.Format("{0,-15}{1,15}",
                string.Format("BID: {0}", response.BatchNumber.Trim()),
                string.Format("TID: {0}", response.TID.Trim())));
            slipLines.Add(new string(' ', paperWidth));

            // Without TotalV3 entries, the slip goes straight from the IDs to the grand total.
            if (response.TotalV3 != null)
            {
                foreach (TotalV3 totalv3 in response.TotalV3)
                {
                    slipLines.Add(formatStringPad.CenterString(totalv3.AcquirerName, paperWidth));
                    slipLines.Add(new string('-', paperWidth));

                    // The charged row is always printed; the refund, storno and total rows appear
                    // only when their amount string is non-empty. Each row shows the amount, the
                    // currency and the count in parentheses.
                    slipLines.Add(string.Format("{0,-10}{1,20}", "Naplaceno",
                        string.Format("{0} {1} ({2})", totalv3.DebitTransactionAmount, currency, totalv3.DebitTransactionCount)));

                    if (!string.IsNullOrEmpty(totalv3.RefundTransactionAmount))
                    {
                        slipLines.Add(string.Format("{0,-10}{1,20}", "Isplaceno",
                            string.Format("{0} {1} ({2})", totalv3.RefundTransactionAmount, currency, totalv3.RefundTransactionCount)));
                    }

                    if (!string.IsNullOrEmpty(totalv3.SpdhHostTotals))
                    {
                        // For this row, SpdhHostTotals is shown as the amount and
                        // SpdhTerminalTotals is shown in the parentheses.
                        slipLines.Add(string.Format("{0,-10}{1,20}", "Storno",
                            string.Format("{0} {1} ({2})", totalv3.SpdhHostTotals, currency, totalv3.SpdhTerminalTotals)));
                    }

                    if (!string.IsNullOrEmpty(totalv3.AcquirerTransactionAmount))
                    {
                        slipLines.Add(string.Format("{0,-10}{1,20}", "UKUPNO",
                            string.Format("{0} {1} ({2})", totalv3.AcquirerTransactionAmount, currency, totalv3.AcquirerTransactionCount)));
                    }

                    slipLines.Add(new string(' ', paperWidth));
                }
            }
            slipLines.Add(new string('=', paperWidth));
            // The line is wrapped in the bold and reset codes. An Acquirer containing "SVE UKUPNO"
            // in any case has its spaces removed, so "SVE UKUPNO" becomes 9 characters and fits
            // the 12-column label. Amount1 is printed with two decimals, and Amount2 is cast to
            // int as the count.
            slipLines.Add(ThermalPrinterFormatUtil.BoldFont +
                string.Format("{0,-12}{1,18}", 
                    (!string.IsNullOrEmpty(response.Acquirer) && response.Acquirer.ToUpper().Contains("SVE UKUPNO")) ?
                    response.Acquirer.Replace(" ", string.Empty) : response.Acquirer,
                    string.Format("{0} {1} ({2})", response.Amount1.ToString("0.00", Digits.Local), currency, (int)response.Amount2)) +
                ThermalPrinterFormatUtil.ResetFontDefault);

            return slipLines;
        }

        #endregion

        /// <summary>
        /// Cuts to the first width characters; shorter strings are returned as they are, and a null
        /// buffer throws.
        /// </summary>
        private string TrimString(string buffer, int width)
        {
            if (buffer.Length > width)
            {
                return buffer.Substring(0, width);
            }
            return buffer;
        }
    }
}
