/*
 * Extension methods flatten an InvoiceFiscalizationRequest into two plain row types. ItemLinear
 * holds one row per invoice item with its resolved tax label and rate. HeaderLinear is a single
 * row copying the invoice header fields. Item tax lookup goes through
 * Configuration.FiscalTaxHelper for the given fiscalization time, and every nullable amount is
 * replaced by a default so the rows carry plain decimals.
 */
using Albeno.Fiscal.Srb;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ESIR_API.Fiscals
{
    public static class Extension
    {
       public static List<ItemLinear> GetItemsRequest(this InvoiceFiscalizationRequest req, DateTime dateTimeFiscalization)
        {
            List<ItemLinear> items = new List<ItemLinear>();
            foreach (InvoiceFiscalizationRequest.Item item in req.items)
            {
                Tax tax;
         
                // Any exception from the lookup, including one from an empty labels list, is
                // swallowed. A null tax from either path gives an empty taxLabel and a taxRate of
                // 0 instead of failing the whole list.
                try
                {
                    tax = Configuration.FiscalTaxHelper.GetCurrentTaxByLabel(item.labels[0], dateTimeFiscalization);
                }
                catch
                {
                    tax = null;
                }

                // Missing values default to quantity 1 and amounts 0, and discount is always 0, so
                // an item with only a name becomes 1 × 0.00.
                ItemLinear itm = new ItemLinear
                {
                    discount = 0,
                    gtin = item.gtin,
                    taxLabel = tax == null ? string.Empty : tax.FiscalLabel,
                    name = item.name,
                    quantity = item.quantity ?? 1,
                    totalAmount = item.totalAmount ?? 0,
                    unitPrice = item.unitPrice ?? 0,
                    taxRate = tax == null ? 0 : tax.Rate
                };
                items.Add(itm);

            }

            return items;
        }
       /// <summary>
       /// Always returns a list of exactly one row; no field is converted or defaulted on the way.
       /// </summary>
       public static List<HeaderLinear> GetHeaderRequest(this InvoiceFiscalizationRequest req)
        {
            HeaderLinear item = new HeaderLinear()
            {
                buyerCostCenterId = req.buyerCostCenterId,
                buyerId = req.buyerId,
                cashier = req.cashier,
                dateAndTimeOfIssue = req.dateAndTimeOfIssue,
                invoiceNumber = req.invoiceNumber,
                invoiceType = req.invoiceType,
                referentDocumentDT = req.referentDocumentDT,
                referentDocumentNumber = req.referentDocumentNumber,
                transactionType = req.transactionType

            };

            return new List<HeaderLinear>() { item };
        }

    }
    public class ItemLinear
    {
        public decimal discount { get; set; }
        public string gtin { get; set; }
        public string taxLabel { get; set; }
        public string name { get; set; }
        public decimal quantity { get; set; }
        public decimal totalAmount { get; set; }
        public decimal unitPrice { get; set; }
        public decimal taxRate { get; set; }
    }
    public class HeaderLinear
    {
        public string buyerCostCenterId { get; set; }
        public string buyerId { get; set; }
        public string cashier { get; set; }
        public DateTime? dateAndTimeOfIssue { get; set; }
        public string invoiceNumber { get; set; }
        public InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceType { get; set; }
        public DateTime? referentDocumentDT { get; set; }
        public string referentDocumentNumber { get; set; }
        public InvoiceFiscalizationRequest.TransactionTypeEnum? transactionType { get; set; }
    }
}
