/*
 * Result of a fiscalization call: journal text, raw payload, verification data and the numbers of
 * the signed invoice, all fixed by the constructor. Serialization is opt-in, so Newtonsoft.Json
 * writes only the four members marked JsonProperty: request id, invoice number, reference invoice
 * number and reference date.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ESIR_API
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class InvoiceResponse : IInvoiceResponse
    {
        private string journal;
        private string payLoadJSon;
        private Guid requestId;
        private string verificationUrl;
        private bool signature;
        private string invoiceNumber;
        private string verificationQRCode;
        private string referenceInvoiceNumber;
        private DateTime referenceDateTime;
        private string invoiceExtension;
        /// <summary>
        /// The initializer's empty list is replaced by the constructor argument, so a null argument
        /// leaves NonFiscalText null.
        /// </summary>
        private IList<string> nonFiscalText = new List<string>();

        public InvoiceResponse(string journal, string payLoadJSon, Guid requestId, string verificationUrl, bool signature, 
            string invoiceNumber, string verificationQRCode, string referenceInvoiceNumber, 
            DateTime referenceDateTime, string invoiceExtension, IList<string> nonFiscalText)
        {
            this.journal = journal;
            this.payLoadJSon = payLoadJSon;
            this.requestId = requestId;
            this.verificationUrl = verificationUrl;
            this.signature = signature;
            this.invoiceNumber = invoiceNumber;
            this.verificationQRCode = verificationQRCode;
            this.referenceInvoiceNumber = referenceInvoiceNumber;
            this.referenceDateTime = referenceDateTime;
            this.invoiceExtension = invoiceExtension;
            this.nonFiscalText = nonFiscalText;
        }

        /// <summary>
        /// Not marked JsonProperty, so the journal and the other unmarked members are left out of
        /// serialized output.
        /// </summary>
        public string Journal
        {
            get { return this.journal; }
        }

        public string PayLoadJSon
        {
            get { return this.payLoadJSon; }
        }

        [JsonProperty]
        public Guid RequestId
        {
            get { return this.requestId; }
        }

        public string VerificationUrl
        {
            get { return this.verificationUrl; }
        }

        public bool Signature
        {
            get { return this.signature; }
        }

        [JsonProperty]
        public string InvoiceNumber
        {
            get { return this.invoiceNumber; }
        }

        public string VerificationQRCode
        {
            get { return this.verificationQRCode; }
        }

        [JsonProperty]
        public string ReferenceInvoiceNumber
        {
            get { return this.referenceInvoiceNumber; }
        }

        /// <summary>
        /// Not nullable, so a response without a reference still serializes whatever date was
        /// passed, DateTime.MinValue for a default value.
        /// </summary>
        [JsonProperty]
        public DateTime ReferenceDateTime
        {
            get { return this.referenceDateTime; }
        }

        public string InvoiceExtension
        {
            get { return this.invoiceExtension; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made through it show in this
        /// response.
        /// </summary>
        public IList<string> NonFiscalText
        {
            get { return this.nonFiscalText; }
        }
    }
}
