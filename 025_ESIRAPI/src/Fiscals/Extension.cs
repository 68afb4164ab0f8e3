/*
 * Turns an invoice fiscalization request into flat rows: one ItemLinear per request item and a
 * one-element list holding a HeaderLinear copied from the request's header fields. For each item
 * the tax label and rate are looked up through Configuration.FiscalTaxHelper, using only the
 * item's first label and the given fiscalization time. A failed or empty lookup leaves the row
 * with an empty tax label and a zero rate instead of stopping the conversion. Missing quantities
 * become 1, missing amounts become 0, and discount is always 0. ItemLinear and HeaderLinear are
 * plain property bags with backing fields.
 */
using Albeno.Fiscal;
using Albeno.Fiscal.Hubie;
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;

namespace ESIR_API.Fiscals
{
    public static class Extension
    {
        /// <summary>
        /// Returns rows in the same order as req.items, one row per item, so an empty item list
        /// gives an empty result.
        /// </summary>
        public static List<ItemLinear> GetItemsRequest(this InvoiceFiscalizationRequest req, DateTime dateTimeFiscalization)
        {
            List<ItemLinear> items = new List<ItemLinear>();
            Tax tax;
            foreach (InvoiceFiscalizationRequest.Item item in req.items)
            {
                tax = new Tax();
                try
                {
                    // Only labels[0] is used; an exception here (for example from an empty or null
                    // label list) is caught and treated the same as a lookup that finds nothing.
                    tax = Configuration.FiscalTaxHelper.GetCurrentTaxByLabel(item.labels[0], dateTimeFiscalization);
                }
                catch { tax = null; }

                // Example: quantity null, unitPrice 100, totalAmount null, tax found with rate 20
                // gives quantity 1, unitPrice 100, totalAmount 0, taxRate 20; with no tax found
                // the row has an empty taxLabel and taxRate 0.
                items.Add(
                    new ItemLinear
                    {
                        discount = 0,
                        gtin = item.gtin,
                        taxLabel = tax == null ? string.Empty : tax.FiscalLabel,
                        name = item.name,
                        quantity = item.quantity ?? 1,
                        totalAmount = item.totalAmount ?? 0,
                        unitPrice = item.unitPrice ?? 0,
                        taxRate = tax == null ? 0 : tax.Rate
                    });
            }
            return items;
        }

        /// <summary>
        /// Copies the header fields one to one without checks and wraps the single header in a
        /// list, so callers get the same list shape as for items.
        /// </summary>
        public static List<HeaderLinear> GetHeaderRequest(this InvoiceFiscalizationRequest req)
        {
            HeaderLinear headerLinear = new HeaderLinear();
            headerLinear.buyerCostCenterId = req.buyerCostCenterId;
            headerLinear.buyerId = req.buyerId;
            headerLinear.cashier = req.cashier;
            headerLinear.dateAndTimeOfIssue = req.dateAndTimeOfIssue;
            headerLinear.invoiceNumber = req.invoiceNumber;
            headerLinear.invoiceType = req.invoiceType;
            headerLinear.referentDocumentDT = req.referentDocumentDT;
            headerLinear.referentDocumentNumber = req.referentDocumentNumber;
            headerLinear.transactionType = req.transactionType;

            return new List<HeaderLinear>() { headerLinear };
        }

    }

    /// <summary>
    /// One flattened invoice line: amounts come from the request item, while taxLabel and taxRate
    /// come from the resolved Tax.
    /// </summary>
    public class ItemLinear
    {
        private decimal _discount;
        public decimal discount { get => _discount; set { _discount = value; } }

        private string _gtin;
        public string gtin { get => _gtin; set { _gtin = value; } }

        private string _taxLabel;
        public string taxLabel { get => _taxLabel; set { _taxLabel = value; } }

        private string _name;
        public string name { get => _name; set { _name = value; } }

        private decimal _quantity;
        public decimal quantity { get => _quantity; set { _quantity = value; } }

        private decimal _totalAmount;
        public decimal totalAmount { get => _totalAmount; set { _totalAmount = value; } }

        private decimal _unitPrice;
        public decimal unitPrice { get => _unitPrice; set { _unitPrice = value; } }

        private decimal _taxRate;
        public decimal taxRate { get => _taxRate; set { _taxRate = value; } }
    }

    /// <summary>
    /// Header fields of one invoice, with nullable dates and enums kept as they arrived in the
    /// request.
    /// </summary>
    public class HeaderLinear
    {
        private string _buyerCostCenterId;
        public string buyerCostCenterId { get => _buyerCostCenterId; set { _buyerCostCenterId = value; } }

        private string _buyerId;
        public string buyerId { get => _buyerId; set { _buyerId = value; } }

        private string _cashier;
        public string cashier { get => _cashier; set { _cashier = value; } }

        private DateTime? _dateAndTimeOfIssue;
        public DateTime? dateAndTimeOfIssue { get => _dateAndTimeOfIssue; set { _dateAndTimeOfIssue = value; } }

        private string _invoiceNumber;
        public string invoiceNumber { get => _invoiceNumber; set { _invoiceNumber = value; } }

        private InvoiceFiscalizationRequest.InvoiceTypeEnum? _invoiceType;
        public InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceType { get => _invoiceType; set { _invoiceType = value; } }

        private DateTime? _referentDocumentDT;
        public DateTime? referentDocumentDT { get => _referentDocumentDT; set { _referentDocumentDT = value; } }

        private string _referentDocumentNumber;
        public string referentDocumentNumber { get => _referentDocumentNumber; set { _referentDocumentNumber = value; } }

        private InvoiceFiscalizationRequest.TransactionTypeEnum? _transactionType;
        public InvoiceFiscalizationRequest.TransactionTypeEnum? transactionType { get => _transactionType; set { _transactionType = value; } }
    }
}
