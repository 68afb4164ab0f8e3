/*
 * Drives the gift card turnover deposit. GetParameters builds the company unit, session and
 * current time parameters for the stored procedure named by InsertProcedure. PrepareSlip turns the
 * first table of a DataSet into 30-column slip lines held in document. PrintSlip sends those lines
 * to the fiscal device as a non-fiscal receipt. PrepareSlip must run before PrintSlip; each call
 * resets document, so a null or empty DataSet leaves nothing to print.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;

namespace Albeno.Pos.Hosts
{
    class DepositOnSpecialsGift : IDepositOnSpecialsInsert
    {
        private readonly Host host;
        private IFormatStringPad formatStringPad;
        private StringCollection document;
        private readonly DepositOnSpecialsInsertParameter depositInsertParameter;
        /// <summary>
        /// Every centered line and both column formats, {0,-10}{1,20} and {0,-20}{1,10}, add up to
        /// this width of 30.
        /// </summary>
        private readonly int paperWidth = 30;

        internal DepositOnSpecialsGift(Host host)
        {
            this.host = host;
            this.formatStringPad = new FormatStringPad();
            this.document = new StringCollection();
            this.depositInsertParameter = new DepositOnSpecialsInsertParameter();
        }

        public IList<SqlParameter> GetParameters()
        {
            SqlParameter parameter;
            IList<SqlParameter> sqlParameters = new List<SqlParameter>();

            // Each getter on depositInsertParameter returns a new SqlParameter, so setting Value
            // here does not leak into other calls.
            parameter = depositInsertParameter.SifraPreduzeca;
            parameter.Value = host.User.Point.Sector.Unit.Ptr;
            sqlParameters.Add(parameter);

            parameter = depositInsertParameter.FkPrijavarada;
            parameter.Value = host.User.Session.Ptr;
            sqlParameters.Add(parameter);

            parameter = depositInsertParameter.DatumVreme;
            // Local time at the moment the parameters are built, not when the slip is prepared.
            parameter.Value = DateTime.Now;
            sqlParameters.Add(parameter);

            return sqlParameters;
        }

        public string InsertProcedure
        {
            get { return depositInsertParameter.PosInsertDnevniRacunFinTransakcijaKolekcijaGift; }
        }

        public void PrepareSlip(DataSet ds)
        {
            // Reset before the checks so that an early return leaves document empty and PrintSlip
            // prints nothing.
            document = new StringCollection();

            if (ds == null)
                return;
            if (ds.Tables.Count == 0)
                return;
            if (ds.Tables[0].Rows.Count == 0)
                return;

            // The counter starts at -1, so the inserts go to indexes 0, 1, 2 and so on, in the
            // order they are written.
            ReceiptDocumentRowCounter rowCounter = new ReceiptDocumentRowCounter();
            document.Insert(rowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Unit.Name, paperWidth));
            document.Insert(rowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Name, paperWidth));
            document.Insert(rowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Name, paperWidth));
            document.Insert(rowCounter.GetRow, Albeno.Pos.UI.Strings.List[(int)UIStringsConstant.f185_New_line]);
            // The bold code opens on the first title line and is reset at the end of the second,
            // so both title lines print bold.
            document.Insert(rowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("GIFT KARTICA", paperWidth));
            document.Insert(rowCounter.GetRow, formatStringPad.CenterString("PROMET", paperWidth) + ThermalPrinterFormatUtil.ResetFontDefault);
            document.Insert(rowCounter.GetRow, Albeno.Pos.UI.Strings.List[(int)UIStringsConstant.f185_New_line]);

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // Columns are read by position. A row[3] equal to 1 marks a separator row of '='.
                // Otherwise the row prints only when its row[2] amount is positive, as the row[1]
                // label plus a colon left-aligned in 10 columns and the N2 amount right-aligned in
                // 20. Rows with a zero or negative amount are skipped. Alignment does not
                // truncate, so a longer label makes the line wider than 30.
                if (Converter.Convert2Decimal(row[3]) == 1)
                    document.Insert(rowCounter.GetRow, new string('=', paperWidth));
                else if (Converter.Convert2Decimal(row[2]) > 0)
                {
                    document.Insert(rowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", row[1].ToString() + ":", Converter.Convert2Decimal(row[2]).ToString("N2", Formats.Digits.LocalFull))
                         + ThermalPrinterFormatUtil.ResetFontDefault);
                    // Logs the same text as the printed line, without the font codes.
                    OnLogger.OnDebugLog("** " + string.Format("{0,-10}{1,20}", row[1].ToString() + ":", Converter.Convert2Decimal(row[2]).ToString("N2", Formats.Digits.LocalFull)) + " **");
                }
            }

            document.Insert(rowCounter.GetRow, "".PadRight(paperWidth, ' '));
            // The date is left-aligned in 20 columns and the time right-aligned in 10, both read
            // when the slip is prepared.
            document.Insert(rowCounter.GetRow, string.Format("{0,-20}{1,10}", "Datum: " + DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm")));
        }

        public Errors PrintSlip(IFiscal fiscal)
        {
            // Nothing to print returns null without touching the device; a successful print also
            // returns null.
            if (document.Count == 0)
            {
                OnLogger.OnDebugLog("DepositOnSpecialsGift Print Slip. No data.");
                return null;
            }

            Errors err = fiscal.PrintNonFiscalReceipt(null, document);
            if (err != null)
                OnLogger.OnErrorLog("DepositOnSpecialsGift Print Slip, error has occured >> " + err.Message);
            else
                OnLogger.OnErrorLog("DepositOnSpecialsGift Print Slip, result ok.");

            return err;
        }
    }

    /// <summary>
    /// Hands out successive row indexes. Every read of GetRow advances the count, so reading it
    /// twice skips an index.
    /// </summary>
    class ReceiptDocumentRowCounter
    {
        private int rows;

        internal ReceiptDocumentRowCounter()
        {
            rows = -1;
        }
        internal int GetRow
        {
            get
            {
                rows += 1;
                return rows;
            }
        }
    }
}
