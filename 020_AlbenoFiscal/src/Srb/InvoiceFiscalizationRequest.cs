/*
 * Models a fiscalization request body: issue time, cashier and buyer ids, invoice and transaction
 * types, payments, the referenced document, line items and options, with nested enums and Item,
 * Payment and Option types. Nullable members let callers leave fields unset, and GetBase64's
 * DefaultValueHandling.Ignore then leaves them out of the JSON. Options are fixed at construction
 * by turning an Option into a map of "0"/"1" strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Albeno.Fiscal.Srb
{
    [Serializable()]
    public class InvoiceFiscalizationRequest
    {
        /// <summary>
        /// Both option flags end up as "0".
        /// </summary>
        public InvoiceFiscalizationRequest() {
            options = new Option().GetOptionAsDictionary();
        }

        /// <summary>
        /// For example, (true, false) stores omitQRCodeGen="1" and omitTextualRepresentation="0".
        /// </summary>
        public InvoiceFiscalizationRequest(bool omitQRCodeGen, bool omitTextualRepresentation)
        {
            options = new Option()
            {
                omitQRCodeGen = omitQRCodeGen,
                omitTextualRepresentation = omitTextualRepresentation,
            }.GetOptionAsDictionary();
        }

        public DateTime? dateAndTimeOfIssue { get; set; }
        public string cashier { get; set; }
        public string buyerId { get; set; }
        public string buyerCostCenterId { get; set; }
        /// <summary>
        /// StringEnumConverter writes names instead of numbers, e.g. Advance rather than 4.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InvoiceTypeEnum? invoiceType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TransactionTypeEnum? transactionType { get; set; }
        public List<Payment> payment { get; set; }
        public string invoiceNumber { get; set; }
        public string referentDocumentNumber { get; set; }
        public DateTime? referentDocumentDT { get; set; }
        
        /// <summary>
        /// Get-only, so a different map needs a new request, though its entries stay mutable;
        /// Json.NET still serializes it.
        /// </summary>
        public Dictionary<string, string> options { get; }
        
        public List<Item> items { get; set; }

        public decimal? epPrimljenoSredstava { get; set; }
        public string epLastAdvanceInvoice { get; set; }
        public DateTime? epLastAdvanceInvoiceDT { get; set; }

        public enum InvoiceTypeEnum
        {
            Normal,
            ProForma,
            Copy,
            Training,
            Advance
        }
        public enum TransactionTypeEnum
        {
            Sale,
            Refund
        }
        /// <summary>
        /// Member names matter: Payment serializes them as strings, and Translate returns them as
        /// the en-US text.
        /// </summary>
        public enum PaymentTypeEnum
        {
            Other,
            Cash,
            Card,
            Check,
            WireTransfer,
            Voucher,
            MobileMoney
        }

        [Serializable()]
        public class Item
        {
            public string gtin { get; set; }
            public string name { get; set; }
            public decimal? quantity { get; set; }
            public List<string> labels { get; set; }
            public decimal? unitPrice { get; set; }
            public decimal? totalAmount { get; set; }

            public string epDiscountName { get; set; }
            public decimal? epDiscountPrice { get; set; }
            public decimal? epTotalDiscount { get; set; }
            public decimal? discount { get; set; }
            public decimal? discountAmount { get; set; }
        }
        [Serializable()]
        public class Payment
        {
            [JsonConverter(typeof(StringEnumConverter))]
            public PaymentTypeEnum? paymentType { get; set; }
            public decimal? amount { get; set; }
        }
        /// <summary>
        /// Both flags default to false, which becomes "0" in the options map.
        /// </summary>
        [Serializable()]
        public class Option
        {
            public Option()
            {
                omitQRCodeGen = false;
                omitTextualRepresentation = false;
            }
            public bool omitQRCodeGen { get; set; }
            public bool omitTextualRepresentation { get; set; }
        }
    }
}
