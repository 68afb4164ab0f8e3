/*
 * Carries the figures of a fiscal Z report. These are the report number, the remaining report
 * capacity, the POS total, nine tax-rate lines and the device date and time. Most properties only
 * store what callers assign. Two read-only properties derive the values that apply once the next
 * report is taken.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.Xml.Serialization;

    using Albeno.Pos.Discounts;

    internal class ReportZResultFiscal
    {
        private decimal total;

        private int reportNumber;
        /// <summary>
        /// Remaining capacity as reported; GetReportsFreeSpace derives the figure after one more
        /// report.
        /// </summary>
        private int reportsFreeSpace;
        /// <summary>
        /// Each slot holds a ReportFiscalTaxRates object, or null until assigned, so reading
        /// TotalTax through an unset slot throws.
        /// </summary>
        private ReportFiscalTaxRates totalTaxRate1;
        private ReportFiscalTaxRates totalTaxRate2;
        private ReportFiscalTaxRates totalTaxRate3;
        private ReportFiscalTaxRates totalTaxRate4;
        private ReportFiscalTaxRates totalTaxRate5;
        private ReportFiscalTaxRates totalTaxRate6;
        private ReportFiscalTaxRates totalTaxRate7;
        private ReportFiscalTaxRates totalTaxRate8;
        private ReportFiscalTaxRates totalTaxRate9;
        /// <summary>
        /// Holds DateTime.MinValue until assigned.
        /// </summary>
        private DateTime fiscalDateTime;


        public int ReportNumber
        {
            get { return reportNumber; }
            set { reportNumber = value; }
        }

        public int GetReportNumber
        {
            // Example: a stored ReportNumber of 41 gives 42.
            get { return ReportNumber + 1; }
        }

        public int ReportsFreeSpace
        {
            get { return reportsFreeSpace; }
            set { reportsFreeSpace = value; }
        }

        public int GetReportsFreeSpace
        {
            // Example: 10 gives 9. A stored 0 gives -1, because no lower bound is applied.
            get { return ReportsFreeSpace - 1; }
        }


        /// <summary>
        ///     Ukupan iznos uplata u POS-u.
        /// </summary>
        public decimal Total
        {
            get { return total; }
            set { total = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate1
        {
            get { return totalTaxRate1; }
            set { totalTaxRate1 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate2
        {
            get { return totalTaxRate2; }
            set { totalTaxRate2 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate3
        {
            get { return totalTaxRate3; }
            set { totalTaxRate3 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate4
        {
            get { return totalTaxRate4; }
            set { totalTaxRate4 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate5
        {
            get { return totalTaxRate5; }
            set { totalTaxRate5 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate6
        {
            get { return totalTaxRate6; }
            set { totalTaxRate6 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate7
        {
            get { return totalTaxRate7; }
            set { totalTaxRate7 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate8
        {
            get { return totalTaxRate8; }
            set { totalTaxRate8 = value; }
        }

        public ReportFiscalTaxRates TotalTaxRate9
        {
            get { return totalTaxRate9; }
            set { totalTaxRate9 = value; }
        }

        public DateTime FiscalDateTime
        {
            get { return fiscalDateTime; }
            set { fiscalDateTime = value; }
        }
    }
}
