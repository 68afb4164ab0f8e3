/*
 * Receipt model that is filled in before rendering. The savers read its receipt info, payments and
 * additional data to name the output file and to build the metadata that is posted and stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VR_API.CLASS_OBJECT
{
    public class PDFVReceipt
    {
        public PDFVReceiptHeader Header { get; set; }
        public PDFVReceiptInfo ReceiptInfo { get; set; }
        public IList<PDFVReceiptItem> ReceiptItems { get; set; }
        public IList<PDFVReceiptVAT> VATS { get; set; }
        public PDFVReceiptPayment Total { get; set; }
        public IList<PDFVReceiptPayment> Payments { get; set; }
        public IList<string> Footer { get; set; }
        public PDFVReceiptAdditionalInfo AdditionalInfo { get; set; }
    }

    public class PDFVReceiptHeader
    {
        public string HeadCaption { get; set; }
        public Image HeadLogo { get; set; }
        public IList<string> HeadSubCaptions { get; set; }
        public string splitter { get; set; }
        public IList<string> HeaderSectionText { get; set; }
    }

    public class PDFVReceiptInfo
    {
        /// <summary>
        /// SaveFilePdf strips leading '[' and trailing ']' from this value when it names the file.
        /// SendFile sends the value unchanged as both receipt_id and slip_id.
        /// </summary>
        public string ReceiptNo { get; set; }
        /// <summary>
        /// Sent as receipt_created in the posted metadata, formatted with the local offset.
        /// </summary>
        public DateTime ReceiptDateTime { get; set; }
        public string Cashier { get; set; }
    }

    public class PDFVReceiptItem
    {
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public string TarrifFlag { get; set; }
    }

    public class PDFVReceiptVAT
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public string DisplayNear { get; set; }
        public string DisplayFar { get; set; }
    }

    public class PDFVReceiptPayment
    {

        public string Name { get; set; }
        public string Amount { get; set; }
        /// <summary>
        /// Defaults to Recap. Only payments whose flag is still Recap are joined into the
        /// payment_type text by VReceiptPaymentDetails.
        /// </summary>
        public ENUM.PDFVReceiptPaymentFlag PdfVReceiptPaymentFlag { get; set; } = ENUM.PDFVReceiptPaymentFlag.Recap;
        /// <summary>
        /// The text that VReceiptPaymentDetails joins for Recap payments; a null value adds an
        /// empty entry before its comma.
        /// </summary>
        public string NameLanguage { get; set; }
    }


    public class PDFVReceiptAdditionalInfo
    {
        /// <summary>
        /// Keys the database row, becomes the posted document_id, and forms part of the saved file
        /// name.
        /// </summary>
        public Guid GUIDReceipt { get; set; }
        public string LoyaltyCardNumber { get; set; }
        public string SectorId { get; set; }
        public string SectorName { get; set; }
        public string LoyaltyPoint { get; set; }
        /// <summary>
        /// Sent as text using the format "#.0000", so 12.5 becomes "12.5000".
        /// </summary>
        public decimal ReceiptTotal { get; set; }
        public string TransactionCode { get; set; }
        public string Line1 { get; set; }
    }

   
}
