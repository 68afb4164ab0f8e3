using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Fiscal.Srb {
    /// <summary>
    /// Custom eSIR security settings
    /// </summary>
    [Serializable]
    public class EsirSecuritySettings {
        /// <summary>
        /// Authorize local clients
        /// </summary>
        public bool authorizeLocalClients { get; set; }

        /// <summary>
        /// Authorize remote clients
        /// </summary>
        public bool authorizeRemoteClients { get; set; }

        /// <summary>
        /// Api key to authorize remote clients
        /// </summary>
        public string apiKey { get; set; }

        /// <summary>
        /// Web server address
        /// </summary>
        public string webserverAddress { get; set; }
    }

    /// <summary>
    /// Complete eSIR settings as one flat object. Non-nullable int, bool and decimal fields read as
    /// 0 or false when missing from the JSON, so an absent value cannot be told apart from an
    /// explicit zero or false.
    /// </summary>
    [Serializable]
    public class EsirSettings: BaseResponse {
        // general settings

        public List<int> allowedPaymentTypes { get; set; }
        /// <summary>
        /// This apiKey is separate from lpfr.apiKey and from EsirSecuritySettings.apiKey, and
        /// nothing here keeps them in step.
        /// </summary>
        public string apiKey { get; set; }
        public string applicationLanguage { get; set; }
        public bool authorizeLocalClients { get; set; }
        public bool authorizeRemoteClients { get; set; }
        public List<string> availableDisplayDevices { get; set; }
        public List<string> availableEftPosDevices { get; set; }
        public List<string> availableEftPosProtocols { get; set; }
        public List<string> availablePrinterTypes { get; set; }
        public List<string> availablePrinters { get; set; }
        public List<string> availableScaleDevices { get; set; }
        public List<string> availableScaleProtocols { get; set; }
        public string customTabName { get; set; }
        public string customTabUrl { get; set; }
        public string displayDeviceName { get; set; }
        /// <summary>
        /// The display and EFT POS serial parameters are strings, while the scale ones further down
        /// are ints. Changing one of these types changes which JSON values that field writes and
        /// accepts.
        /// </summary>
        public string displayDeviceRs232BaudRate { get; set; }
        public string displayDeviceRs232DataBits { get; set; }
        public string displayDeviceRs232HardwareFlowControl { get; set; }
        public string displayDeviceRs232Parity { get; set; }
        public string displayDeviceRs232StopBits { get; set; }
        public string displayEnabled { get; set; }
        public string displayHandler { get; set; }
        public string displayProtocol { get; set; }
        public string displayTextCodePage { get; set; }
        public string displayTextCols { get; set; }
        public string displayTextRows { get; set; }
        public string eftPosCredentials { get; set; }
        public string eftPosDeviceName { get; set; }
        public string eftPosDeviceRs232BaudRate { get; set; }
        public string eftPosDeviceRs232DataBits { get; set; }
        public string eftPosDeviceRs232HardwareFlowControl { get; set; }
        public string eftPosDeviceRs232Parity { get; set; }
        public string eftPosDeviceRs232StopBits { get; set; }
        public string eftPosProtocol { get; set; }
        public bool escPosPrinterCheckStatus { get; set; }
        public bool ignorePrintingErrors { get; set; }
        public bool issueCopyOnRefund { get; set; }
        public string language { get; set; }
        public List<string> languages { get; set; }
        /// <summary>
        /// Settings of the local fiscal device, nested under their own key with separate
        /// credentials and client authorization flags.
        /// </summary>
        public Lpfr lpfr { get; set; }
        public string lpfrUrl { get; set; }
        /// <summary>
        /// The orders, payment, receipts and reports printer selectors are plain ints, and 0 is
        /// also what they read as when absent.
        /// </summary>
        public int ordersPrinter { get; set; }
        public string paperHeight { get; set; }
        public string paperMargin { get; set; }
        public string paperWidth { get; set; }
        public int paymentPrinter { get; set; }
        public string posName { get; set; }
        public string posType { get; set; }
        public string printerDpi { get; set; }
        public string printerName { get; set; }
        /// <summary>
        /// Per-printer overrides keyed by string. PrinterSettings repeats most of the top-level
        /// printing fields, and nothing here copies values between the two, so a change in one
        /// place is not seen in the other.
        /// </summary>
        public Dictionary<string, PrinterSettings> printerSettings { get; set; }
        public string printerType { get; set; }
        public int qrCodeSize { get; set; }
        public string receiptCustomCommandBegin { get; set; }
        public string receiptCustomCommandEnd { get; set; }
        public string receiptCutPaper { get; set; }
        public string receiptDiscountText { get; set; }
        public int receiptFeedLinesBegin { get; set; }
        public int receiptFeedLinesEnd { get; set; }
        public int receiptFontSizeLarge { get; set; }
        public int receiptFontSizeNormal { get; set; }
        public string receiptFooterImage { get; set; }
        public string receiptFooterTextLines { get; set; }
        public string receiptHeaderImage { get; set; }
        public string receiptHeaderTextLines { get; set; }
        public string receiptLayout { get; set; }
        /// <summary>
        /// Letter spacing is decimal, unlike the int font sizes, so fractional values are kept.
        /// </summary>
        public decimal receiptLetterSpacingCondensed { get; set; }
        public decimal receiptLetterSpacingNormal { get; set; }
        public string receiptOpenCashDrawer { get; set; }
        public bool receiptPrintGtin { get; set; }
        public string receiptSplitMaxHeight { get; set; }
        public int receiptWidth { get; set; }
        public int receiptsDelay { get; set; }
        public int receiptsPrinter { get; set; }
        public int reportsPrinter { get; set; }
        public bool runUi { get; set; }
        public string scaleDeviceName { get; set; }
        public int scaleDeviceRs232BaudRate { get; set; }
        public int scaleDeviceRs232DataBits { get; set; }
        public int scaleDeviceRs232HardwareFlowControl { get; set; }
        public int scaleDeviceRs232Parity { get; set; }
        public int scaleDeviceRs232StopBits { get; set; }
        public string scaleProtocol { get; set; }
        public bool syncReceipts { get; set; }
        public string usbPrinterReadTimeoutMs { get; set; }
        public string usbPrinterWriteBatchSizeKb { get; set; }
        public string usbPrinterWriteTimeoutMs { get; set; }
        public string vpfrCertificateAddress { get; set; }
        public string vpfrCertificateBusinessName { get; set; }
        public string vpfrCertificateCity { get; set; }
        public string vpfrCertificateCountry { get; set; }
        public string vpfrCertificateSerialNumber { get; set; }
        public string vpfrCertificateShopName { get; set; }
        public string vpfrClientCertificateBase64 { get; set; }
        public string vpfrClientCertificatePassword { get; set; }
        public bool vpfrEnabled { get; set; }
        public string vpfrUrl { get; set; }

        /// <summary>
        /// Local fiscal device settings. Its authorizeLocalClients and authorizeRemoteClients are
        /// distinct from the top-level fields of the same name.
        /// </summary>
        public class Lpfr {
            public string apiKey { get; set; }
            public bool authorizeLocalClients { get; set; }
            public bool authorizeRemoteClients { get; set; }
            public List<string> availableSmartCardReaders { get; set; }
            public bool canHaveMultipleSmartCardReaders { get; set; }
            public string externalStorageFolder { get; set; }
            public List<string> languages { get; set; }
            public string password { get; set; }
            public string smartCardReaderName { get; set; }
            public string username { get; set; }
        }

        /// <summary>
        /// Value type of printerSettings. It has no header or footer image and text, discount text
        /// or GTIN fields, so those exist only at the top level.
        /// </summary>
        public class PrinterSettings {
            public bool escPosPrinterCheckStatus { get; set; }
            public bool ignorePrintingErrors { get; set; }
            public string paperHeight { get; set; }
            public string paperMargin { get; set; }
            public string paperWidth { get; set; }
            public string printerDpi { get; set; }
            public string printerName { get; set; }
            public string printerType { get; set; }
            public int qrCodeSize { get; set; }
            public string receiptCustomCommandBegin { get; set; }
            public string receiptCustomCommandEnd { get; set; }
            public string receiptCutPaper { get; set; }
            public int receiptFeedLinesBegin { get; set; }
            public int receiptFeedLinesEnd { get; set; }
            public int receiptFontSizeLarge { get; set; }
            public int receiptFontSizeNormal { get; set; }
            public string receiptLayout { get; set; }
            public decimal receiptLetterSpacingCondensed { get; set; }
            public decimal receiptLetterSpacingNormal { get; set; }
            public string receiptOpenCashDrawer { get; set; }
            public string receiptSplitMaxHeight { get; set; }
            public int receiptWidth { get; set; }
            public int receiptsDelay { get; set; }
            public string usbPrinterReadTimeoutMs { get; set; }
            public string usbPrinterWriteBatchSizeKb { get; set; }
            public string usbPrinterWriteTimeoutMs { get; set; }
        }
    }

    /// <summary>
    /// Printer settings
    /// </summary>
    [Serializable]
    public class EsirPrinterSettings {
        /// <summary>
        /// Printer name
        /// </summary>
        public string printerName { get; set; }

        /// <summary>
        /// Printer type ( OPOS, ESCPOS )
        /// </summary>
        public string printerType { get; set; }

        /// <summary>
        /// Receipt width for printer
        /// </summary>
        public int receiptWidth { get; set; }

        /// <summary>
        /// Receipt layout (TWO_COLUMNS, PLAIN, MINIMAL)
        /// </summary>
        public string receiptLayout { get; set; }

        /// <summary>
        /// Receipt font size for large/bold text
        /// </summary>
        public int receiptFontSizeLarge { get; set; }

        /// <summary>
        /// Receipt font size for normal text
        /// </summary>
        public int receiptFontSizeNormal { get; set; }

        /// <summary>
        /// Receipt header logo image base64 encoded
        /// </summary>
        public string receiptHeaderImage { get; set; }

        /// <summary>
        /// Receipt header text lines
        /// </summary>
        public string receiptHeaderTextLines { get; set; }

        /// <summary>
        /// Receipt footer logo image base64 encoded
        /// </summary>
        public string receiptFooterImage { get; set; }

        /// <summary>
        /// Receipt footer text lines
        /// </summary>
        public string receiptFooterTextLines { get; set; }

        /// <summary>
        /// Feed lines at beginning of receipt
        /// </summary>
        public int receiptFeedLinesBegin { get; set; }

        /// <summary>
        /// Feed lines at end of receipt
        /// </summary>
        public int receiptFeedLinesEnd { get; set; }

        /// <summary>
        /// Cut paper partial or full (for printers that support it )
        /// </summary>
        public string receiptCutPaper { get; set; }

        /// <summary>
        /// Open cash drawer ( for printers that support it )
        /// </summary>
        public string receiptOpenCashDrawer { get; set; }

        /// <summary>
        /// QR code image size
        /// </summary>
        public int qrCodeSize { get; set; }

        /// <summary>
        /// Print global trade item numbers (GTIN, EAN, UPC)
        /// </summary>
        public bool receiptPrintGtin { get; set; }
    }

    /// <summary>
    /// Data to be sent to printer
    /// </summary>
    [Serializable]
    public class EsirPrinterData {
        /// <summary>
        /// List of text lines to send to printer
        /// </summary>
        public List<string> textLines { get; set; }

        /// <summary>
        /// Image to send to printer in Base64 encoded PNG format
        /// </summary>
        public string imagePngBase64 { get; set; }

        /// <summary>
        /// One string in ASCII encoded format
        /// </summary>
        public string rawBase64 { get; set; }
    }

    /// <summary>
    /// Search data transfer object for searching eSIR database
    /// </summary>
    [Serializable]
    public class EsirSearchData {
        /// <summary>
        /// Date and time from 
        /// </summary>
        [JsonConverter(typeof(DayMonthYearDateConverter))]
        public DateTime? fromDate { get; set; }
        /// <summary>
        /// Date and time to
        /// </summary>
        [JsonConverter(typeof(DayMonthYearDateConverter))]
        public DateTime? toDate { get; set; }
        /// <summary>
        /// Total amount from
        /// </summary>
        public decimal? amountFrom { get; set; }
        /// <summary>
        /// Total amount to
        /// </summary>
        public decimal? amountTo { get; set; }
        /// <summary>
        /// Invoice types (Null == all) example: [Normal, Final, Proforma]
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceTypes { get; set; }
        /// <summary>
        /// Transaction types (Null == all) example: [Normal, Refund, Advance]       
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InvoiceFiscalizationRequest.TransactionTypeEnum? transactionTypes { get; set; }
        /// <summary>
        /// Payment types (Null == all) example: [Cash, Card, Wire, Voucher, Other ...]
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InvoiceFiscalizationRequest.PaymentTypeEnum? paymentTypes { get; set; }
        /// <summary>
        /// Referent number (original receipt when refunding invoice)
        /// </summary>
        public string referentDocumentNumber { get; set; }
        /// <summary>
        /// Customer(buyer) TIN
        /// </summary>
        public string buyerId { get; set; }
        /// <summary>
        /// Customer(buyer) cost centre (TIN of branch customer)
        /// </summary>
        public string buyerCostCenterId { get; set; }

        /// <summary>
        /// Date converter for sending small day-month-year date and nothing else
        /// </summary>
        private class DayMonthYearDateConverter : IsoDateTimeConverter {
            /// <summary>
            /// Writes only the calendar part, in year-month-day order. A fromDate at 18:30 goes out
            /// as the date alone, so the time of day is dropped before the search is sent. When
            /// reading, the text has to match this format exactly, and a null value is written as
            /// JSON null.
            /// </summary>
            public DayMonthYearDateConverter() {
                base.DateTimeFormat = "yyyy-MM-dd";
            }
        }
    }

    /// <summary>
    /// eSIR search results are returned as CSV
    /// Use https://www.nuget.org/packages/PapaParse.Net/ to parse CSV to IEnumerable
    /// </summary>
    [Serializable]
    public class EsirCsvData : BaseResponse {
        /// <summary>
        /// CSV string data
        /// </summary>
        public string data { get; set; }
    }

    /// <summary>
    /// eSIR response to fiscalization, beside fiscalized data contains also QR codes,
    /// fiscalized and rendered receipt if needed
    /// </summary>
    [Serializable]
    public class EsirInvoiceResponse : BaseResponse {
        /// <summary>
        /// Auto generated ZKI
        /// </summary>
        public bool autoGenerated { get; set; }
        /// <summary>
        /// Issue copy of receipt
        /// </summary>
        public bool issueCopy { get; set; }
        /// <summary>
        /// Send receipt to printer directly
        /// </summary>
        public bool print { get; set; }
        /// <summary>
        /// Receipt image PRINT of printed base 64 encoded PNG format
        /// </summary>
        public string receiptImageBase64 { get; set; }
        /// <summary>
        /// Receipt image PNG format (Bitmap, defaults as PNG file)
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum? receiptImageFormat { get; set; }
        /// <summary>
        /// Written as the enum member name rather than its number, and null when no layout was set.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum? receiptLayout { get; set; }
        /// <summary>
        /// Render receipt image base64 encoded PNG format
        /// </summary>
        public bool renderReceiptImage { get; set; }
        /// <summary>
        /// Skip eftpos payment
        /// </summary>
        public bool skipEftPos { get; set; }
        /// <summary>
        /// Skip eftpos printing
        /// </summary>
        public bool skipEftPosPrint { get; set; }
        /// <summary>
        /// The submitted request and its fiscalization result are carried together in this object.
        /// </summary>
        public InvoiceFiscalizationRequest invoiceRequest { get; set; }
        public InvoiceFiscalizationResponse invoiceResponse { get; set; }
        public List<InvoiceFiscalizationRequestV2.AdvancePayment> advancePaidByTax { get; set; }
        /// <summary>
        /// The advance amounts are nullable, so null means no value was given, which is distinct
        /// from 0. The three advance lists share the AdvancePayment type from
        /// InvoiceFiscalizationRequestV2.
        /// </summary>
        public decimal? advancePaidTotalAmount { get; set; }
        public List<InvoiceFiscalizationRequestV2.AdvancePayment> advancePayment { get; set; }
        public decimal? advanceRemainingAmount { get; set; }
        public List<InvoiceFiscalizationRequestV2.AdvancePayment> advanceRemainingByTax { get; set; }
        public decimal? advanceTaxTotalAmount { get; set; }
        /// <summary>
        /// Items of the request type, held separately from invoiceRequest.
        /// </summary>
        public List<InvoiceFiscalizationRequest.Item> originalItems { get; set; }
    }


}
