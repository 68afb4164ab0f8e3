/*
 * Builds the text lines of a 30-column close-day slip from a terminal response and an optional
 * list of per-card totals. PrintSlip returns null when there is no response. Otherwise it adds a
 * title and the company block, which is loaded from the host or left blank on error. Then come the
 * terminal id, batch, date, time, RRN and a status that ResponseTag derives from the response's
 * TOTAL entry. When totals are given, GetTotalRecapitulation adds a block for each acquirer with
 * any activity. The slip-number argument does not change the output.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Albeno.HypercomAsseco;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.Formats;

namespace Albeno.Pos.Devices
{
    class NonFiscalPrintAssecoCloseDay : INonFiscalPrintManager
    {
        private Host host = null;
        private IFormatStringPad formatStringPad = null;
        private AuthorizationReponse response = null;
        private List<TotalV3> currentTotals = null;

        /// <summary>
        /// Every formatted line splits this width exactly: 14+16, 15+15 or 10+20 columns.
        /// </summary>
        private int paperWidth = 30;
        internal NonFiscalPrintAssecoCloseDay(Host host, AuthorizationReponse response, List<TotalV3> currentTotals)
        {
            this.host = host;
            this.formatStringPad = new FormatStringPad();
            this.response = response;
            this.currentTotals = currentTotals;
        }

        #region INonFiscalPrintManager Members
        public StringCollection PrintSlip(int brojSlipa)
        {
            // A null result makes the caller (NonFiscalSlip.Print) skip this slip entirely.
            if (response == null)
                return null;

            Logger.Log.Info("NonFiscalPrintAssecoCloseDay -- Print slip");
            Albeno.Pos.Hosts.CompanyData company;
            try
            {
                // The host's cached company data is used first; if it is null, a new object is
                // filled through GetCompanyData for this POS number.
                company = host.GetCompany;
                if (company == null)
                {
                    company = new CompanyData();
                    host.GetCompanyData(host.PosNumber, company);
                }
            }
            catch (Exception ex)
            {
                // On any failure the fields are set to empty strings, so the centering calls below
                // still get values and the slip prints without a company block.
                company = new CompanyData();
                company.Name = string.Empty;
                company.DepartmentName = string.Empty;
                company.DepartmentAddress = string.Empty;
                company.DepartmentCity = string.Empty;
                Logger.Log.Info("#error on NonFiscalPrintAssecoSale# /CompanyData/" + ex.Message);
            }

            StringCollection result = new StringCollection();

            result.Add(formatStringPad.CenterString("PLATNE KARTICE - KRAJ DANA", paperWidth));
            result.Add(new string('=', paperWidth));

            result.Add(formatStringPad.CenterString(company.Name, paperWidth));
            result.Add(formatStringPad.CenterString(company.DepartmentName, paperWidth));
            result.Add(formatStringPad.CenterString(company.DepartmentAddress, paperWidth));
            result.Add(formatStringPad.CenterString(company.DepartmentCity, paperWidth));

            string tid = string.Empty;
            try
            {
                // An empty or null TID in the response falls back to the "eft.TID" setup value;
                // any exception there leaves the id empty.
                tid = string.IsNullOrEmpty(response.TID) ? 
                    Setup.Get("eft.TID", string.Empty) : response.TID;
            }
            catch { tid = string.Empty; }
            result.Add(string.Format("{0,-14}{1,16}", "TERMINAL ID:", tid));

            result.Add(new string('=', paperWidth));

            result.Add(string.Format("{0,-14}{1,16}", "BR. PROMETA:", response.BatchNumber));
            // Date and time must be at least six characters long and are split into two-character
            // pairs. For example, "123456" becomes "DATUM:12.34.56", which exactly fills the
            // 14-wide left column. Shorter strings throw out of PrintSlip, because this part has
            // no catch.
            result.Add(string.Format("{0,-14}{1,16}", "DATUM:" + response.TransactionDate.Substring(0, 2) + "." + 
                response.TransactionDate.Substring(2, 2) + "." + response.TransactionDate.Substring(4, 2), 
                "VREME:" + response.TransactionTime.Substring(0, 2) + ":" + response.TransactionTime.Substring(2, 2) + 
                ":" + response.TransactionTime.Substring(4, 2)));
            result.Add(string.Format("{0,-14}{1,16}", "RRN:", response.RetrievalReferenceNumber));
            // The status is computed from the response's own TotalV3 list, not from the
            // currentTotals passed to the constructor.
            result.Add(string.Format("{0,-15}{1,15}", "RESP " + response.FullResponseCode + ":", 
                ResponseTag(response.TotalV3)));

            result.Add(new string('=', paperWidth));

            if (currentTotals != null)
            {
                // The recap block appears only when a totals list was supplied; a null list skips
                // it and its separators.
                result.Add(formatStringPad.CenterString(" == PREGLED PO KARTICAMA == ", paperWidth));
                result.Add(new string('=', paperWidth));
                GetTotalRecapitulation(result, currentTotals);
                result.Add(new string('=', paperWidth));
            }

            return result;
        }

        private string ResponseTag(List<TotalV3> TotalV3)
        {
            try
            {
                // Finds the entry whose acquirer name, trimmed and upper-cased, is "TOTAL". A null
                // list or a null name throws and is turned into the "GREŠKA (#log)" tag by the
                // catch below.
                var totalTotal = TotalV3.Find(p => p.AcquirerName.Trim().ToUpper() == "TOTAL");
                if (totalTotal == null)
                {
                    Logger.Log.Warn("GREŠKA (NoTotal) totalCloseDayHosts has no TOTAL in list.");
                    return "GREŠKA (NoTotal)";
                }
                Logger.Log.InfoFormat("ResponseTag on CloseDay: DebitTransactionAmount = {0}, DebitTransactionCount = {1}, RefundTransactionAmount = {2}, RefundTransactionCount = {3}",
                    totalTotal.DebitTransactionAmount, totalTotal.DebitTransactionCount, totalTotal.RefundTransactionAmount, totalTotal.RefundTransactionCount);
                // Any nonzero debit or refund amount or count gives "ODOBRENO"; only when all four
                // are zero does it give "NEMA PROMETA".
                if (Converter.Convert2Decimal(totalTotal.DebitTransactionAmount) != 0 ||
                    Converter.Convert2Int(totalTotal.DebitTransactionCount) != 0 ||
                    Converter.Convert2Decimal(totalTotal.RefundTransactionAmount) != 0 ||
                    Converter.Convert2Int(totalTotal.RefundTransactionCount) != 0)
                    return "ODOBRENO";
                else
                    return "NEMA PROMETA";
            }
            catch (System.Exception ex)
            {
                Logger.Log.Warn("GREŠKA (#log) PosTerminalException has been caught and ignored while trying to close day on the POS terminal.", ex);
                return "GREŠKA (#log)";
            }
        }

        private void GetTotalRecapitulation(StringCollection document, List<TotalV3> currentTotals)
        {
            if (currentTotals == null)
                return;
            foreach (TotalV3 item in currentTotals)
            {
                // Acquirers whose four debit and refund figures are all zero are left off the
                // slip.
                if (Converter.Convert2Decimal(item.DebitTransactionAmount) != 0 ||
                    Converter.Convert2Int(item.DebitTransactionCount) != 0 ||
                    Converter.Convert2Decimal(item.RefundTransactionAmount) != 0 ||
                    Converter.Convert2Int(item.RefundTransactionCount) != 0)
                {
                    document.Add(item.AcquirerName);
                    // Amounts are divided by 100 before printing: "12345" becomes 123.45 formatted
                    // with Digits.Local, followed by " RSD".
                    document.Add(string.Format("{0,-15}{1,15}", string.Format("PRODAJA: ({0})", item.DebitTransactionCount),
                        (Converter.Convert2Decimal(item.DebitTransactionAmount) / 100).ToString("0.00", Digits.Local) + " RSD"));
                    // The total lines repeat the debit count and then the debit amount,
                    // right-aligned in the last 20 columns; refund figures only decide whether the
                    // block appears.
                    document.Add(string.Format("{0,-15}{1,15}", "UKUPNO:", item.DebitTransactionCount));
                    document.Add(string.Format("{0,-10}{1,20}", string.Empty,
                        (Converter.Convert2Decimal(item.DebitTransactionAmount) / 100).ToString("0.00", Digits.Local) + " RSD"));
                    document.Add(new string('-', paperWidth));
                }
            }
        }
        #endregion
    }
}
