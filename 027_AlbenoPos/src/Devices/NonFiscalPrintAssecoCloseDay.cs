/*
 * Builds the text lines of the Asseco end-of-day card slip at a fixed 30-column width. PrintSlip
 * prints a header with company and terminal data, then the batch, date, time and RRN of the
 * close-day response, and a status that ResponseTag computes from the response's own totals list.
 * When a totals list was passed in, it fetches the host's stored totals and merges them through
 * the administrative-total manager. It then replaces the contents of that shared list with copies,
 * and GetTotalRecapitulation prints one block per acquirer that has a non-zero value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Albeno.Pos;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class NonFiscalPrintAssecoCloseDay : INonFiscalPrintManager
    {
        /// <summary>
        /// Every centered line and separator rule uses this width, and labelled rows pair column
        /// widths that add up to it, such as 14 + 16 or 15 + 15.
        /// </summary>
        private readonly int paperWidth = 30;
        private Host host;
        private IFormatStringPad formatStringPad;
        private AuthorizationReponse response;
        /// <summary>
        /// This is the caller's list, not a copy: PrintSlip clears and refills it, so the caller
        /// sees the merged totals afterwards.
        /// </summary>
        private List<TotalV3> currentTotals;

        internal NonFiscalPrintAssecoCloseDay(Host host, AuthorizationReponse response, List<TotalV3> currentTotals)
        {
            this.host = host;
            formatStringPad = new FormatStringPad();
            this.response = response;
            this.currentTotals = currentTotals;
        }

        public StringCollection PrintSlip(int brojSlipa)
        {
            // No response means no slip, and null is returned rather than an empty collection.
            if (response == null)
                return null;
            Logger.Log.Info("NonFiscalPrintAssecoCloseDay -- Print slip");
            CompanyData companyData;
            try
            {
                // Uses the host's cached company if there is one, otherwise loads it for this
                // till. Any failure falls back to blank names so the header still prints.
                companyData = host.GetCompany;
                if (companyData == null)
                {
                    companyData = new CompanyData();
                    host.GetCompanyData(host.PosNumber, companyData);
                }
            }
            catch (Exception ex)
            {
                companyData = new CompanyData();
                companyData.Name = string.Empty;
                companyData.DepartmentName = string.Empty;
                companyData.DepartmentAddress = string.Empty;
                companyData.DepartmentCity = string.Empty;
                Logger.Log.Info("#error on NonFiscalPrintAssecoSale# /CompanyData/" + ex.Message);
            }
            StringCollection strings = new StringCollection();
            strings.Add(formatStringPad.CenterString("PLATNE KARTICE - KRAJ DANA", paperWidth));
            strings.Add(new string('=', paperWidth));
            strings.Add(formatStringPad.CenterString(companyData.Name, paperWidth));
            strings.Add(formatStringPad.CenterString(companyData.DepartmentName, paperWidth));
            strings.Add(formatStringPad.CenterString(companyData.DepartmentAddress, paperWidth));
            strings.Add(formatStringPad.CenterString(companyData.DepartmentCity, paperWidth));
            string str;
            try
            {
                // The terminal id from the response wins. When it is empty the configured
                // "eft.TID" value is used, and a failure reading it prints an empty id.
                str = string.IsNullOrEmpty(response.TID) ? Setup.Get("eft.TID", string.Empty) : response.TID;
            }
            catch
            {
                str = string.Empty;
            }
            strings.Add(string.Format("{0,-14}{1,16}", "TERMINAL ID:", str));
            strings.Add(new string('=', paperWidth));
            strings.Add(string.Format("{0,-14}{1,16}", "BR. PROMETA:", response.BatchNumber));
            // TransactionDate and TransactionTime must each hold at least six characters, read as
            // three two-character pairs: "112233" becomes "11.22.33" or "11:22:33". A shorter
            // string throws here, and PrintSlip does not catch it.
            strings.Add(string.Format("{0,-14}{1,16}", "DATUM:" + response.TransactionDate.Substring(0, 2) + "." + response.TransactionDate.Substring(2, 2) + "." + response.TransactionDate.Substring(4, 2), "VREME:" + response.TransactionTime.Substring(0, 2) + ":" + response.TransactionTime.Substring(2, 2) + ":" + response.TransactionTime.Substring(4, 2)));
            strings.Add(string.Format("{0,-14}{1,16}", "RRN:", response.RetrievalReferenceNumber));
            // The status tag comes from the response's TotalV3 list, not from the merged totals
            // built below.
            strings.Add(string.Format("{0,-15}{1,15}", "RESP " + response.FullResponseCode + ":", ResponseTag(response.TotalV3)));
            strings.Add(new string('=', paperWidth));
            if (currentTotals != null)
            {
                IList<AdministrativeResponseTotal> totals = new List<AdministrativeResponseTotal>();
                // Host totals are requested with the PurchaseWithCashBack type, and the manager
                // reconciles them with the caller's totals before printing.
                host.EftTransactionTotal(totals, EftTransactionType.PurchaseWithCashBack);
                IAdministrativeResponseTotalManager manager = new AssecodministrativeResponseTotalManager(totals, this.currentTotals);
                IList<TotalV3> list = manager.Manage();
                // Clearing before refilling replaces the caller's entries with copies of the
                // merged result, and a null acquirer name becomes "TOTAL".
                this.currentTotals.Clear();
                foreach (TotalV3 totalV3 in list)
                {
                    TotalV3 total = new TotalV3();
                    total.AcquirerName = totalV3.AcquirerName ?? "TOTAL";
                    total.DebitTransactionAmount = totalV3.DebitTransactionAmount;
                    total.DebitTransactionCount = totalV3.DebitTransactionCount;
                    total.RefundTransactionAmount = totalV3.RefundTransactionAmount;
                    total.RefundTransactionCount = totalV3.RefundTransactionCount;
                    total.SpdhHostTotals = totalV3.SpdhHostTotals;
                    total.SpdhTerminalTotals = totalV3.SpdhTerminalTotals;
                    total.AcquirerTransactionAmount = totalV3.AcquirerTransactionAmount;
                    total.AcquirerTransactionCount = totalV3.AcquirerTransactionCount;
                    this.currentTotals.Add(total);
                }
                strings.Add(formatStringPad.CenterString(" == PREGLED PO KARTICAMA == ", paperWidth));
                strings.Add(new string('=', paperWidth));
                GetTotalRecapitulation(strings, this.currentTotals);
                strings.Add(new string('=', paperWidth));
            }
            return strings;
        }

        /// <summary>
        /// Looks for the entry named TOTAL (trimmed, any case) and returns "ODOBRENO" if its debit
        /// amount, debit count, SpdhHostTotals or SpdhTerminalTotals is non-zero. It returns "NEMA
        /// PROMETA" when all four are zero, "GREŠKA (NoTotal)" when no such entry exists, and
        /// "GREŠKA (#log)" on any exception, such as a null list or a null acquirer name.
        /// </summary>
        private string ResponseTag(List<TotalV3> TotalV3)
        {
            try
            {
                TotalV3 totalV3 = TotalV3.Find(p => p.AcquirerName.Trim().ToUpper() == "TOTAL");
                if (totalV3 == null)
                {
                    Logger.Log.Warn("GREŠKA (NoTotal) totalCloseDayHosts has no TOTAL in list.");
                    return "GREŠKA (NoTotal)";
                }
                Logger.Log.InfoFormat("ResponseTag on CloseDay: DebitTransactionAmount = {0}, DebitTransactionCount = {1}, RefundTransactionAmount = {2}, RefundTransactionCount = {3}", totalV3.DebitTransactionAmount, totalV3.DebitTransactionCount, totalV3.SpdhHostTotals, totalV3.SpdhTerminalTotals);
                return Converter.Convert2Decimal(totalV3.DebitTransactionAmount) != 0M || Converter.Convert2Int(totalV3.DebitTransactionCount) != 0 || (Converter.Convert2Decimal(totalV3.SpdhHostTotals) != 0M || Converter.Convert2Int(totalV3.SpdhTerminalTotals) != 0) ? "ODOBRENO" : "NEMA PROMETA";
            }
            catch (Exception ex)
            {
                Logger.Log.Warn("GREŠKA (#log) PosTerminalException has been caught and ignored while trying to close day on the POS terminal.", ex);
                return "GREŠKA (#log)";
            }
        }

        /// <summary>
        /// Prints a block for each total with at least one of the four tested values non-zero and
        /// skips all-zero acquirers. Raw amounts are divided by 100, so 150000 is printed as 1500
        /// with two decimals followed by " RSD".
        /// </summary>
        private void GetTotalRecapitulation(StringCollection document, List<TotalV3> currentTotals)
        {
            if (currentTotals == null) return;
            foreach (TotalV3 total in currentTotals)
            {
                if ((Converter.Convert2Decimal(total.DebitTransactionAmount) != 0 || Converter.Convert2Int(total.DebitTransactionCount) != 0 || Converter.Convert2Decimal(total.SpdhHostTotals) != 0 || Converter.Convert2Int(total.SpdhTerminalTotals) != 0))
                {
                    document.Add(ThermalPrinterFormatUtil.BoldFont + total.AcquirerName + ThermalPrinterFormatUtil.ResetFontDefault);
                    document.Add(string.Format("{0,-15}{1,15}", 
                        string.Format("PRODAJA: ({0})", total.DebitTransactionCount), 
                        (Converter.Convert2Decimal(total.AcquirerTransactionAmount) / 100M)
                            .ToString("0.00", Digits.Local) + " RSD"));
                    // The base-amount and cash-amount lines appear only when SpdhTerminalTotals is
                    // above zero.
                    if (Converter.Convert2Int(total.SpdhTerminalTotals) > 0)
                    {
                        document.Add(string.Format("{0,-15}{1,15}", "OSNOVNI IZNOS", (Converter.Convert2Decimal(total.DebitTransactionAmount) / 100m).ToString("0.00", Digits.Local) + " RSD"));
                        document.Add(string.Format("{0,-15}{1,15}", "IZNOS GOTOVINE", (Converter.Convert2Decimal(total.SpdhHostTotals) / 100m).ToString("0.00", Digits.Local) + " RSD"));
                    }
                    // Bold starts on the UKUPNO line and is reset only at the end of the next
                    // line, so the count and the amount print bold together.
                    document.Add(ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-15}{1,15}", "UKUPNO:", total.DebitTransactionCount));
                    document.Add(string.Format("{0,-10}{1,20}", string.Empty, (Converter.Convert2Decimal(total.AcquirerTransactionAmount) / 100M).ToString("0.00", Digits.Local) + " RSD") + ThermalPrinterFormatUtil.ResetFontDefault);
                    document.Add(new string('-', paperWidth));
                }
            }
        }
    }
}
