/*
 * Resolves fiscal tax labels to configured Tax entries and builds tax-free item lists.
 * GetItemsTaxFree calls GetCurrentTaxByLabel for the configured tax-free label and for each item's
 * own label, then strips VAT from the prices. IFiscalTaxFree strategies decide whether that
 * happens. FiscalTaxFreeFactory picks FiscalTaxFreeEmbassy, which swaps the caller's list for a
 * reduced one, or FiscalTaxFreeNull, which leaves the list untouched.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;

namespace ESIR_API.Fiscals
{
    public class FiscalTaxHelper : IFiscalTaxHelper
    {  
        /// <summary>
        /// Tax sets are scanned in configuration order, and a set counts only when valid is
        /// strictly after its ValidFrom. The first case-insensitive label match wins even if a
        /// later set also qualifies, and null comes back when nothing matches.
        /// </summary>
        public Tax GetCurrentTaxByLabel(string label, DateTime valid)
        {
            foreach(Taxes t in Configuration.GetAllTaxes)
            {
                if(valid > t.ValidFrom)
                {
                    foreach(TaxGroup tg in t.TaxGroups)
                    {
                        foreach(Tax taxes in tg.Taxes)
                        {
                            if (taxes.FiscalLabel.ToUpper() == label.ToUpper())
                                return taxes;
                        }
                    }
                }
            }

            return null;
        }

        public List<InvoiceFiscalizationRequest.Item> GetItemsTaxFree(List<InvoiceFiscalizationRequest.Item> item, DateTime dateTime)
        {
            List<InvoiceFiscalizationRequest.Item> items = new List<InvoiceFiscalizationRequest.Item>();


            var tax = GetCurrentTaxByLabel(Configuration.FiscalizationOnLineConfiguration.TaxFreeLabel, dateTime);
             
           foreach(InvoiceFiscalizationRequest.Item i in item)
            {
                // Items already carrying the tax-free label are added unchanged.
                if(i.labels[0] == tax.FiscalLabel)
                {
                    items.Add(i);
                    continue;
                } else
                {
                    var _tax = GetCurrentTaxByLabel(i.labels[0], dateTime);

                    // Gross prices become net by multiplying by 100/(100 + rate) and rounding to 2
                    // places away from zero. For example, unitPrice 120 at rate 20 gives 12000/120
                    // = 100.00. A missing price counts as 0.
                    decimal unprice = decimal.Round((i.unitPrice ?? 0) * 100/(100+ _tax.Rate), 2, MidpointRounding.AwayFromZero);
                    decimal totalAm = decimal.Round((i.totalAmount ?? 0) * 100 / (100 + _tax.Rate), 2, MidpointRounding.AwayFromZero);
                    var lab = tax.FiscalLabel;

                    // Quantity, name and gtin carry over; only the prices and the label change.
                    items.Add(new InvoiceFiscalizationRequest.Item()
                    {
                        name = i.name,
                        quantity = i.quantity,
                        unitPrice = unprice,
                        totalAmount = totalAm,
                        gtin = i.gtin,
                        labels = new List<string>() { lab }
                    });
                }
            }

           return items;
        }

    }
    public class FiscalTaxFreeEmbassy : IFiscalTaxFree
    {
        private DateTime dateTime;
        public FiscalTaxFreeEmbassy(DateTime dateTime)
        {
            this.dateTime = dateTime;
        }

        public void ReduceTax(ref List<InvoiceFiscalizationRequest.Item> item)
        {
            IFiscalTaxHelper iface = new FiscalTaxHelper();
            item = iface.GetItemsTaxFree(item, dateTime);
        }
    }

    public class FiscalTaxFreeNull : IFiscalTaxFree
    {
        public void ReduceTax(ref List<InvoiceFiscalizationRequest.Item> item)
        {
            //Do nothing
        }
    }

    public class FiscalTaxFreeFactory
    {
        public static IFiscalTaxFree Create(InvoiceFiscalizationRequest invoiceRequest, bool reduceTax)
        {
            if(reduceTax)
            {
                // Tax rates are looked up at the referent document date, falling back to the
                // current time when it is null.
                return new FiscalTaxFreeEmbassy(invoiceRequest.referentDocumentDT ?? System.DateTime.Now);

            } else
            {
                return new FiscalTaxFreeNull();
            }
        }
    }
}
