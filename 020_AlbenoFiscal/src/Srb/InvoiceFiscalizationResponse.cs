/*
 * Holds a fiscalized invoice result: device time, counters, invoice number, per-label tax items,
 * verification URL and QR code, journal, signature data, business and location details, and
 * optional rendered images as HTML or Base64 PDF and PNG. IsOK is inherited unchanged from
 * BaseResponse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class InvoiceFiscalizationResponse : BaseResponse
    {
        public string requestedBy { get; set; }
        /// <summary>
        /// Value-typed members such as sdcDateTime, the counters, totalAmount and taxGroupRevision
        /// read as MinValue or zero when the JSON omits them.
        /// </summary>
        public DateTime sdcDateTime { get; set; }
        public string invoiceCounter { get; set; }
        public string invoiceCounterExtension { get; set; }
        public string invoiceNumber { get; set; }
        public List<TaxItem> taxItems { get; set; }
        public string verificationUrl { get; set; }
        public string verificationQRCode { get; set; }
        public string journal { get; set; }
        public string messages { get; set; }
        public string signedBy { get; set; }
        public string encryptedInternalData { get; set; }
        public string signature { get; set; }
        public ulong totalCounter { get; set; }
        public ulong transactionTypeCounter { get; set; }
        public decimal totalAmount { get; set; }
        public int taxGroupRevision { get; set; }
        public string businessName { get; set; }
        public string tin { get; set; }
        public string locationName { get; set; }
        public string address { get; set; }
        public string district { get; set; }
        public string mrc { get; set; }

        public string invoiceImageHtml { get; set; }
        public string invoiceImagePdfBase64 { get; set; }
        public string invoiceImagePngBase64 { get; set; }

        public InvoiceFiscalizationResponse()
        {
        }

        [Serializable]
        public class TaxItem
        {
            public int categoryType { get; set; }
            public string label { get; set; }
            public decimal amount { get; set; }
            public decimal rate { get; set; }
            public string categoryName { get; set; }
        }
    }
}
