/*
 * Mirrors InvoiceFiscalizationRequest with every amount, quantity, type and date held as a string.
 * Binding therefore accepts whatever text arrives, and no number, enum or date is parsed in this
 * class. JsonRequired still makes deserialization fail when a marked field is missing or null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace SYVEREL.Common
{
    public class InvoiceFiscalizationRequestPos
    {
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
            public string quantity { get; set; }

            [JsonRequired]
            [Required]
            public List<string> labels { get; set; }

            [JsonRequired]
            [Required]
            public string unitPrice { get; set; }

            [JsonRequired]
            [Required]
            public string totalAmount { get; set; }

        }

        public class Payment
        {
            public Payment()
            {
            }

            /// <summary>
            /// Any text passes here, e.g. "Cash" or "1"; nothing checks it against PaymentTypeEnum.
            /// </summary>
            [JsonRequired]
            [Required]
            public string paymentType { get; set; }

            [JsonRequired]
            [Required]
            public string amount { get; set; }

        }

        /// <summary>
        /// Unlike the typed request, leaves items and payment null until assigned or read from
        /// JSON.
        /// </summary>
        public InvoiceFiscalizationRequestPos()
        {
        }

        public string dateAndTimeOfIssue { get; set; }

        public string cashier { get; set; }

        public string buyerId { get; set; }

        public string buyerCostCenterId { get; set; }

        [JsonRequired]
        [Required]
        public string invoiceType { get; set; }

        [JsonRequired]
        [Required]
        public string transactionType { get; set; }

        [JsonRequired]
        [Required]
        public List<Payment> payment { get; set; }

        public string invoiceNumber { get; set; }

        public string referentDocumentNumber { get; set; }

        /// <summary>
        /// Kept as raw text, so its date format is whatever the sender used.
        /// </summary>
        public string referentDocumentDT { get; set; }

        public Dictionary<string, string> options { get; set; }

        [JsonRequired]
        [Required]
        public List<Item> items { get; set; }

    }

}
