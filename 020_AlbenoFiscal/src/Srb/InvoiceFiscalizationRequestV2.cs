/*
 * Wraps an InvoiceFiscalizationRequest with delivery and rendering choices: printing, email,
 * receipt image format and layout, header and footer images and text lines, slip width and font
 * sizes. It also carries advance-payment data, payments and original items. Every member except
 * the AdvancePayment amount is nullable or a reference, so an unset choice is null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Albeno.Fiscal.Srb
{
    [Serializable()]
    public class InvoiceFiscalizationRequestV2
    {
        public InvoiceFiscalizationRequestV2()
        {
        }

        public enum ReceiptLayoutFormatEnum
        {
            Slip,
            Invoice
        }
        /// <summary>
        /// StringEnumConverter writes names exactly as declared, so the formats go out as Png, Pdf
        /// and html.
        /// </summary>
        public enum ReceiptImageFormatEnum
        {
            Png,
            Pdf,
            html
        }

        public class AdvancePayment
        {
            public string label { get; set; }
            /// <summary>
            /// Non-nullable, so an entry created without an amount carries 0.
            /// </summary>
            public decimal amount { get; set; }
        }

        public InvoiceFiscalizationRequest invoiceRequest { get; set; }
        public bool? print { get; set; }
        public string email { get; set; }
        public bool? renderReceiptImage { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ReceiptImageFormatEnum? receiptImageFormat { get; set; }
        
        [JsonConverter(typeof(StringEnumConverter))]
        public ReceiptLayoutFormatEnum? receiptLayout { get; set; }
        public string receiptHeaderImage { get; set; }
        public string receiptFooterImage { get; set; }
        public List<string> receiptHeaderTextLines { get; set; }
        public List<string> receiptFooterTextLines { get; set; }

        public decimal? advancePaid { get; set; }
        public decimal? advanceTax { get; set; }
        public List<AdvancePayment> advancePayment { get; set; }
        public string advanceLastInvoiceNumber { get; set; }
        public List<InvoiceFiscalizationRequest.Payment> payment { get; set; }
        public List<InvoiceFiscalizationRequest.Item> originalItems { get; set; }
        public bool? advanceFinal { get; set; }
        public DateTime? advanceLastInvoiceDateTime { get; set; }
        public int? receiptSlipWidth { get; set; }
        public int? receiptSlipFontSizeNormal { get; set; }
        public int? receiptSlipFontSizeLarge { get; set; }
    }
}
