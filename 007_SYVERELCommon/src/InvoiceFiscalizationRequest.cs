/*
 * Describes an invoice to fiscalize, with nested item and payment types. Newtonsoft's JsonRequired
 * makes deserialization throw when a marked property is missing or null. The DataAnnotations
 * Required attributes take effect only when a validator is run on the object. Required numbers and
 * enums are nullable, so a missing value shows up as null instead of a silent 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace SYVEREL.Common
{
    public class InvoiceFiscalizationRequest
    {
        /// <summary>
        /// No explicit values, so Normal is 0 through Advance at 4. JSON uses the names through
        /// StringEnumConverter, but reordering members changes any numeric value stored or cast
        /// elsewhere.
        /// </summary>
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
        /// Other is 0 and MobileMoney 6 by declaration order.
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

        public class Item
        {
            public Item()
            {
            }

            public string gtin { get; set; }

            [JsonRequired]
            [Required]
            public string name { get; set; }

            [JsonRequired]
            [Required]
            public decimal? quantity { get; set; }

            [JsonRequired]
            [Required]
            public List<string> labels { get; set; }

            [JsonRequired]
            [Required]
            public decimal? unitPrice { get; set; }

            [JsonRequired]
            [Required]
            public decimal? totalAmount { get; set; }

        }

        public class Payment
        {
            public Payment()
            {
            }

            /// <summary>
            /// Written as the member name, e.g. "Cash", and read back from a name.
            /// </summary>
            [JsonRequired]
            [JsonConverter(typeof(StringEnumConverter))]
            [Required]
            public PaymentTypeEnum? paymentType { get; set; }

            [JsonRequired]
            [Required]
            public decimal? amount { get; set; }

        }

        public class Option
        {
            public Option()
            {
                this.omitQRCodeGen =
                false;
                this.omitTextualRepresentation =
                false;
            }
            public bool omitQRCodeGen { get; set; }
            public bool omitTextualRepresentation { get; set; }
        }

        /// <summary>
        /// Starts both lists empty so items and payments can be added directly.
        /// </summary>
        public InvoiceFiscalizationRequest()
        {
            items = new List<Item>();
            payment = new List<Payment>();
        }

        public InvoiceFiscalizationRequest(bool omitQRCodeGen, bool omitTextualRepresentation)
        {
        }


        /// <summary>
        /// Nullable; stays null when the JSON omits it.
        /// </summary>
        public DateTime? dateAndTimeOfIssue { get; set; }

        public string cashier { get; set; }

        public string buyerId { get; set; }

        public string buyerCostCenterId { get; set; }

        [JsonRequired]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public InvoiceTypeEnum? invoiceType { get; set; }

        [JsonRequired]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public TransactionTypeEnum? transactionType { get; set; }

        /// <summary>
        /// Must be present and non-null in JSON; an empty list [] still satisfies JsonRequired.
        /// </summary>
        [JsonRequired]
        [Required]
        public List<Payment> payment { get; set; }

        public string invoiceNumber { get; set; }

        public string referentDocumentNumber { get; set; }

        public DateTime? referentDocumentDT { get; set; }

        /// <summary>
        /// Free-form string pairs, null unless assigned or present in JSON.
        /// </summary>
        public Dictionary<string, string> options { get; set; }

        [JsonRequired]
        [Required]
        public List<Item> items { get; set; }

    }





}   // SYVEREL.Common namespace
