/*
 * Resolves tax rates by label for a given moment and, when tax reduction is requested, rewrites
 * invoice items so that tax is removed from their prices and they carry the tax-free label.
 * GetCurrentTaxByLabel walks the configured tax periods, and GetItemsTaxFree calls it once for the
 * tax-free label and once for each taxed item. FiscalTaxFreeFactory picks the strategy:
 * FiscalTaxFreeEmbassy replaces the caller's list through a ref parameter, and FiscalTaxFreeNull
 * leaves it untouched. The date used is the request's referent document date, or the current time
 * when that date is missing.
 */
using Albeno.Fiscal;
using Albeno.Fiscal.Srb;
using ESIR_API;
using ESIR_API.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIR_API.Fiscals
{
    public class FiscalTaxHelper : IFiscalTaxHelper
    {
        /// <summary>
        /// Get current TAX by label for invoice fiscalization time.
        /// </summary>
        /// <param name="label">Label as found it MRC server</param>
        /// <param name="valid">DateTime when invoice fiscalization</param>
        /// <returns>Return current tax or null</returns>
        public Tax GetCurrentTaxByLabel(string label, DateTime valid)
        {
            // Periods are checked in configuration order and the first label match wins, so the
            // order of GetAllTaxes decides which period answers when several have started.
            foreach (Taxes taxes in Configuration.GetAllTaxes)
            {
                // A period counts only if it started strictly before valid; a period starting
                // exactly at valid is skipped.
                if (valid > taxes.ValidFrom)
                {
                    foreach (TaxGroup taxGroup in taxes.TaxGroups)
                    {
                        foreach (Tax t in taxGroup.Taxes)
                        {
                            // The label match ignores case, so "a" and "A" find the same tax.
                            if (t.FiscalLabel.ToUpper() == label.ToUpper())
                                return t;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reducing current TAX from request, items already on the tax-free label stay as they are.
        /// </summary>
        /// <param name="item">Items from invoice fiscalization request</param>
        /// <param name="dateTime">DateTime when invoice fiscalization</param>
        /// <returns>List of items with reducted TAX</returns>
        public List<InvoiceFiscalizationRequest.Item> GetItemsTaxFree(List<InvoiceFiscalizationRequest.Item> item, DateTime dateTime)
        {
            List<InvoiceFiscalizationRequest.Item> items = new List<InvoiceFiscalizationRequest.Item>();

            // The tax-free label must resolve for dateTime, because its FiscalLabel is read for
            // every item below.
            Tax tax = GetCurrentTaxByLabel(Configuration.FiscalizationOnLineConfiguration.TaxFreeLabel, dateTime);

            foreach (InvoiceFiscalizationRequest.Item i in item)
            {
                // This comparison is case-sensitive, unlike the lookup, and items on the tax-free
                // label are added as the same object without a copy.
                if (i.labels[0] == tax.FiscalLabel)
                {
                    items.Add(i);
                    continue;
                }

                Tax currentTax = GetCurrentTaxByLabel(i.labels[0], dateTime);
                // Removes tax from a gross price: 120 at rate 20 gives 120 * 100 / 120 = 100.00,
                // and 100 at rate 20 gives 83.333… rounded to 83.33.
                decimal unitPrice = decimal.Round((i.unitPrice ?? 0) * 100 / (100 + currentTax.Rate), 2, MidpointRounding.AwayFromZero);
                decimal totalAmount = decimal.Round((i.totalAmount ?? 0) * 100 / (100 + currentTax.Rate), 2, MidpointRounding.AwayFromZero);
                string label = tax.FiscalLabel;

                // Only name, quantity, both prices, gtin and the new single label are carried over
                // to the new item.
                items.Add(new InvoiceFiscalizationRequest.Item
                {
                    name = i.name,
                    quantity = i.quantity,
                    unitPrice = unitPrice,
                    totalAmount = totalAmount,
                    gtin = i.gtin,
                    labels = new List<string>() { label } 
                });
            }
            
            return items;
        }
    }

    public class FiscalTaxFreeEmbassy : IFiscalTaxFree
    {
        DateTime dateTime;
        public FiscalTaxFreeEmbassy(DateTime dateTime)
        {
            this.dateTime = dateTime;
        }

        /// <summary>
        /// Replaces the caller's list with a new list built by GetItemsTaxFree, so references to
        /// the old list still see the original prices.
        /// </summary>
        public void ReduceTax(ref List<InvoiceFiscalizationRequest.Item> item)
        {
            IFiscalTaxHelper taxFree = new FiscalTaxHelper();
            item = taxFree.GetItemsTaxFree(item, dateTime);
        }
    }

    public class FiscalTaxFreeNull : IFiscalTaxFree
    {
        public void ReduceTax(ref List<InvoiceFiscalizationRequest.Item> item)
        {
            return;
        }
    }

    public class FiscalTaxFreeFactory
    {
        /// <summary>
        /// Without a referent document date, the tax periods are resolved against DateTime.Now.
        /// </summary>
        public static IFiscalTaxFree Create(InvoiceFiscalizationRequest invoiceRequest, bool reduceTax)
        {
            if (reduceTax)
                return new FiscalTaxFreeEmbassy(invoiceRequest.referentDocumentDT ?? DateTime.Now);
            else
                return new FiscalTaxFreeNull();
        }
    }
}
