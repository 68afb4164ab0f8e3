/*
 * Compares card-terminal close-of-day data and collects printable error lines when the pieces
 * disagree. CloseDayAssecoChecker does all of its checking in its constructor: a count check, then
 * the TOTAL entries, then each host's batch number. It stores the resulting lines and a status
 * flag, and the two interface methods only read them back. CloseDayNoneChecker is the variant that
 * always reports success with no lines. Callers can use either one through
 * ICloseDayPosTerminalChecker.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using Albeno.Pos.SCO;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    #region Interface ICloseDayPosTerminalChecker

    /// <summary>
    /// Contract for a close-of-day check: StatusOk tells whether problems were found, and
    /// NonSlipErrorPrint returns the lines describing them.
    /// </summary>
    internal interface ICloseDayPosTerminalChecker
    {
        bool StatusOk();
        StringCollection NonSlipErrorPrint();
    }

    #endregion

    #region CloseDayAssecoChecker

    internal class CloseDayAssecoChecker : ICloseDayPosTerminalChecker
    {
        /// <summary>
        /// Accumulates every mismatch line, and a non-empty collection is what marks the check as
        /// failed.
        /// </summary>
        private StringCollection stringColl = new StringCollection();
        private bool statusOk = true;

        internal CloseDayAssecoChecker(
            List<TotalV3> closeDayHosts,
            List<TotalV3> hostBatchNo, 
            List<TotalV3> responseCurrentIssuerTotals,
            IFormatter formatter)
        {
            try
            {
                int paperWidth = formatter.PaperWidth;
                // A count mismatch is reported in a framed block, but checking continues so that
                // the TOTAL and per-host differences are reported too.
                if (closeDayHosts.Count != hostBatchNo.Count)
                {
                    stringColl.Add(new string('=', paperWidth));
                    stringColl.Add(formatter.Truncate("BR.ČLANOVA TotalV3 (30):" + closeDayHosts.Count, paperWidth));
                    stringColl.Add(formatter.Truncate("BR.ČLANOVA TotalV3 (32):" + hostBatchNo.Count, paperWidth));
                    stringColl.Add(new string('=', paperWidth));
                }

                // The TOTAL entry is matched after trimming and upper-casing, so " total " also
                // matches; if several match, Find returns the first. An entry with a null
                // AcquirerName throws here and ends up in the catch below.
                TotalV3 totalV3Total32 = responseCurrentIssuerTotals.Find(p => p.AcquirerName.Trim().ToUpper() == "TOTAL");
                TotalV3 totalV3Total30 = closeDayHosts.Find(p => p.AcquirerName.Trim().ToUpper() == "TOTAL");
                if (totalV3Total32 == null)
                {
                    stringColl.Add("TOTAL (33) ne postoji!!!");
                }
                if (totalV3Total30 == null)
                {
                    stringColl.Add("TOTAL (30) ne postoji!!!");
                }
                // Amounts and counts are compared only when both TOTAL entries exist; a missing
                // one has already been reported above.
                if (totalV3Total32 != null && totalV3Total30 != null)
                {
                    // Values are compared as stored, and are converted to decimal only to format
                    // them with two decimals for printing.
                    if (totalV3Total32.DebitTransactionAmount !=
                        totalV3Total30.DebitTransactionAmount)
                    {
                        stringColl.Add(" *** Razlika/totali");
                        stringColl.Add("TOTAL (33): " + Converter.Convert2Decimal(
                            totalV3Total32.DebitTransactionAmount).ToString("0.00", Formats.Digits.Local) + " RSD");
                        stringColl.Add("TOTAL (30): " + Converter.Convert2Decimal(
                            totalV3Total30.DebitTransactionAmount).ToString("0.00", Formats.Digits.Local) + " RSD");
                    }

                    if (totalV3Total32.DebitTransactionCount !=
                        totalV3Total30.DebitTransactionCount)
                    {
                        stringColl.Add(" *** Razlika/broj transakcija");
                        stringColl.Add("Br.Trans (33): " + totalV3Total32.DebitTransactionCount);
                        stringColl.Add("Br.Trans (30): " + totalV3Total30.DebitTransactionCount);
                    }
                }

                // Only hosts in closeDayHosts are walked, so an entry present only in hostBatchNo
                // is never reported. Names are matched trimmed and case-insensitively.
                foreach (TotalV3 tot in closeDayHosts)
                {
                    TotalV3 totalV3HostBatch32 = hostBatchNo.Find(
                        p => p.AcquirerName.Trim().ToUpper() == tot.AcquirerName.Trim().ToUpper());
                    if (totalV3HostBatch32 == null)
                    {
                        stringColl.Add(new string('=', paperWidth));
                        stringColl.Add(formatter.Truncate(string.Format("{0}: nije u listi (32)", tot.AcquirerName), paperWidth));
                        stringColl.Add(new string('=', paperWidth));
                    }
                    else if (totalV3HostBatch32.BatchNumber != tot.BatchNumber)
                    {
                        stringColl.Add(new string('=', paperWidth));
                        stringColl.Add(" *** Razlika u BatchNo hostova");
                        stringColl.Add(formatter.Truncate(string.Format("host:{0}", tot.AcquirerName), paperWidth));
                        stringColl.Add(formatter.Truncate(string.Format("batchNo(30):{0}", tot.BatchNumber), paperWidth));
                        stringColl.Add(formatter.Truncate(string.Format("batchNo(32):{0}", totalV3HostBatch32.BatchNumber), paperWidth));
                        stringColl.Add(new string('=', paperWidth));
                    }
                }
            }
            catch
            {
                // Any exception throws away the lines collected so far and leaves only the two
                // fixed lines, so the check still fails.
                stringColl = new StringCollection();
                stringColl.Add("GREŠKA KRAJA DANA");
                stringColl.Add("MOLIMO POZOVITE PAYTEN");
            }
            // Every path that adds a line, including the catch, sets the status to failed.
            if (stringColl.Count > 0)
            {
                statusOk = false;
            }
        }

        #region ICloseDayPosTerminalChecker Members

        public bool StatusOk()
        {
            return statusOk;
        }

        public StringCollection NonSlipErrorPrint()
        {
            return stringColl;
        }

        #endregion
    }

    #endregion

    #region CloseDayNoneChecker

    /// <summary>
    /// Always reports success, and returns a new empty collection on each call.
    /// </summary>
    internal class CloseDayNoneChecker : ICloseDayPosTerminalChecker
    {
        #region ICloseDayPosTerminalChecker Members

        public bool StatusOk()
        {
            return true;
        }

        public StringCollection NonSlipErrorPrint()
        {
            return new StringCollection();
        }

        #endregion
    }

    #endregion
}
