/*
 * Holds one tax-rate line of a fiscal report: a gross total, the rate in percent and a Ptr key. A
 * collection groups such lines and finds one by linear search on Ptr, stopping at the first match.
 * TotalTax extracts the tax contained in the gross total. The collection can overwrite a line's
 * gross directly or compute it from a net amount.
 */
namespace Albeno.Pos.UI.Forms
{
    using System.Collections;

    using Albeno.Pos.Devices.ThermalPrinter;
    using static Albeno.Pos.Search;
    using System;


    internal class ReportFiscalTaxRates
    {
        /// <summary>
        /// Treated as a gross amount that includes tax, both by TotalTax and by
        /// UpdateValueFromNett.
        /// </summary>
        private decimal totalTaxRate;
        private decimal taxRate;
        private int ptr;

        internal ReportFiscalTaxRates(decimal _totalTaxRate, decimal _taxRate, int _ptr)
        {
            totalTaxRate = _totalTaxRate;
            taxRate = _taxRate;
            ptr = _ptr;
        }

        public decimal TotalTaxRate
        {
            get
            {
                return totalTaxRate;
            }
            set
            {
                totalTaxRate = value;
            }
        }

        public decimal TotalTax
        {
            get
            {
                decimal toReturn;
                try
                {
                    // Example with 2 decimals: rate 25 and gross 125.00 give a divisor of 1.25, a
                    // net of 100.00 and a tax of 25.00. calculatedBroto holds the amount without
                    // tax.
                    decimal currentTaxRate = taxRate / 100;
                    decimal calculatedBroto = Math.Round(totalTaxRate / (currentTaxRate + 1), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    decimal calculatedTax = totalTaxRate - calculatedBroto;
                    
                    toReturn = Math.Round(calculatedTax, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                }
                catch (Exception e)
                {
                    // Any arithmetic error, such as a zero divisor when the rate is -100, reports
                    // 0 tax.
                    toReturn = 0;
                }
                return toReturn;
            }
        }

        public decimal TaxRate
        {
            get
            {
                return taxRate;
            }
            set
            {
                taxRate = value;
            }
        }

        public int Ptr
        {
            get
            {
                return ptr;
            }
            set
            {
                ptr = value;
            }
        }
    }

    internal class ReportFiscalTaxRatesCollection : CollectionBase
    {
        internal void Add(ReportFiscalTaxRates item)
        {
            // Null items are ignored, so the indexer and the Ptr lookups never meet a null entry.
            if (item != null)
            {
                List.Add(item);
            }
        }
        internal ReportFiscalTaxRates this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (index > -1 && index < List.Count)
                {
                    return (ReportFiscalTaxRates)List[index];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only the first line with a matching Ptr is updated; if no line matches, nothing changes.
        /// </summary>
        internal void UpdateValue(int ptr, decimal value)
        {
            try
            {
                foreach (ReportFiscalTaxRates ptrs in this)
                {
                    if (ptrs.Ptr == ptr)
                    {
                        ptrs.TotalTaxRate = value;
                        break;
                    }
                }
            }
            catch { }
        }

        internal void UpdateValueFromNett(int ptr, decimal value)
        {
            try
            {
                foreach (ReportFiscalTaxRates ptrs in this)
                {
                    if (ptrs.Ptr == ptr)
                    {
                        decimal skaladnaPoreza = ptrs.TaxRate / 100;
                        // Example: net 100 at rate 25 gives 100 + 25 = 125 as the gross.
                        decimal odNetaProracunataBruto = value + value * skaladnaPoreza;
                        // Rounds twice, first to 3 decimals and then to 2, both half-to-even; a
                        // net of 10.005 at rate 0 ends as 10.00.
                        ptrs.TotalTaxRate = Math.Round(odNetaProracunataBruto, 3, MidpointRounding.ToEven);
                        ptrs.TotalTaxRate = Math.Round(ptrs.TotalTaxRate,2);

                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null both when no line has the Ptr and when the scan fails.
        /// </summary>
        internal ReportFiscalTaxRates GetReportFiscalTaxRatesByPtr(int ptr)
        {
            try
            {
                foreach (ReportFiscalTaxRates ptrs in this)
                {
                    if (ptrs.Ptr == ptr)
                    {
                        return ptrs;
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        } 
    }
}
