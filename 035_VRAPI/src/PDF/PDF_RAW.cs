/*
 * Lays out a fixed-width receipt as one tall PDF page with C1Pdf and returns it either as base64
 * text or wrapped in a JSON envelope. The constructor first runs the whole layout with drawing
 * off. That pass only advances the shared vertical cursor. The page is then sized from the height
 * reached, and the cursor is reset so a public generate call can repeat the same layout with
 * drawing on. Each section method anchors its row rectangle at the cursor, moves both down by a
 * font-derived step per line, and draws only when asked, so measuring and drawing pass through the
 * same positions. The document gets metadata and editing restrictions before conversion.
 */
using C1.C1Pdf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using VR_API.CLASS_OBJECT;
using VR_API.JSON;

namespace VR_API.PDF
{
    /// <summary>
    /// Holds one receipt and the document built from it; the page height is fixed in the
    /// constructor from that receipt's measured layout.
    /// </summary>
    public class PDF_RAW
    {
        /// <summary>
        /// Created only by FormatPdfPaperSize, so it is still null during the constructor's
        /// measuring pass; this is why every pdf call is guarded by draw.
        /// </summary>
        private C1PdfDocument pdf;
        /// <summary>
        /// Current row rectangle: sections reset its Location to x 5 and the cursor, then Offset it
        /// downward; its Width also bounds the separator lines.
        /// </summary>
        private RectangleF rect;
        /// <summary>
        /// Running vertical cursor in page units. It starts at 5 and grows through a pass; the
        /// total after measuring becomes the page height, and page creation resets it to 5.
        /// </summary>
        private int pointer;
        private PDFVReceipt receipt;
        /// <summary>
        /// Supplies the decimal separator and number formatting for item quantities, prices and
        /// line totals.
        /// </summary>
        private NumberFormatInfo formatProvider;
        /// <summary>
        /// Reassigned with a fresh VReceiptPaymentDetails each time the JSON metadata is built.
        /// </summary>
        private IVReceiptPaymentDetails VReceiptPaymentDetails;

        public MemoryStreamError GeneratePdf2Base64()
        {
            // A missing receipt is reported through MessageError with empty Data instead of
            // throwing.
            if (receipt == null)
            {
                var _error = new MemoryStreamError();
                _error.Data = string.Empty;
                _error.MessageError = "Podaci o računu nisu definisani (receipt object is null)";
                return _error;
            }


            // Drawing pass on the page sized by the constructor; the cursor begins at 5 as set by
            // FormatPdfPaperSize.
            GeneratePdf(this.receipt, true);

            //subject of generating pdf file
            PdfDetails();

            Pdf2Base64 pdf2Base64 = new Pdf2Base64();
            MemoryStreamError conversion2Base64 = pdf2Base64.Converter(new PdfC1DocumentAppy(pdf));

            // Success is recognised only by an exactly empty MessageError; the base64 text is
            // copied into a new result, and on failure only the message is passed on with Data
            // emptied.
            if (conversion2Base64.MessageError == string.Empty)
            {
                MemoryStreamError okConversion2Base64 = new MemoryStreamError();
                okConversion2Base64.Data = conversion2Base64.Data;
                okConversion2Base64.MessageError = string.Empty;
                return okConversion2Base64;
            }
            else
            {
                MemoryStreamError auditError = new MemoryStreamError();
                auditError.Data = string.Empty;
                auditError.MessageError = conversion2Base64.MessageError;
                return auditError;
            }
        }

        /// <summary>
        /// Same drawing and conversion as GeneratePdf2Base64, but on success the base64 PDF is
        /// embedded in a JSON envelope and Data carries the serialized JSON instead of the bare
        /// base64.
        /// </summary>
        public MemoryStreamError GeneratePdfRaw()
        {
            if (receipt == null)
            {
                var _error = new MemoryStreamError();
                _error.Data = string.Empty;
                _error.MessageError = "Podaci o računu nisu definisani (receipt object is null)";
                return _error;
            }

            GeneratePdf(this.receipt, true);

            //subject of generating pdf file
            PdfDetails();

            Pdf2Base64 pdf2Base64 = new Pdf2Base64();
            MemoryStreamError conversion2Base64 = pdf2Base64.Converter(new PdfC1DocumentAppy(pdf));

            if (conversion2Base64.MessageError == string.Empty)
            {
                JVReceiptRootToMPC root_jsonobject = GetRootJsonSuperCard(conversion2Base64.Data);

                // GetRootJsonSuperCard turns any exception into null, so a receipt whose
                // AdditionalInfo or ReceiptInfo is null surfaces here as the JSON error message.
                if (root_jsonobject == null)
                {
                    MemoryStreamError auditError = new MemoryStreamError();
                    auditError.Data = string.Empty;
                    auditError.MessageError = "Kreiranje JSON objekta neuspešno (JSON generator error)";
                    return auditError;
                }

                string serialized_root = JsonConvert.SerializeObject(root_jsonobject);

                MemoryStreamError okConversion2Base64 = new MemoryStreamError();
                okConversion2Base64.Data = serialized_root;
                okConversion2Base64.MessageError = string.Empty;
                return okConversion2Base64;
            }
            else
            {
                MemoryStreamError auditError = new MemoryStreamError();
                auditError.Data = string.Empty;
                auditError.MessageError = conversion2Base64.MessageError;
                return auditError;
            }
        }

        private void PdfDetails()
        {
            // Title is a fixed prefix followed by the receipt number; the other info fields are
            // constants.
            pdf.DocumentInfo.Title = "Kopija racuna " + receipt.ReceiptInfo.ReceiptNo;
            pdf.DocumentInfo.Author = "Albeno (c) 2020";
            pdf.DocumentInfo.Creator = "Albeno ERP";
            pdf.DocumentInfo.Producer = "NP";

            // Annotation and content editing are turned off while printing stays allowed.
            pdf.Security.AllowEditAnnotations = false;
            pdf.Security.AllowEditContent = false;
            pdf.Security.AllowPrint = true;
        }

        /// <summary>
        /// Builds the envelope: document id from the transaction code, the base64 PDF as a typed
        /// file part, and loyalty metadata taken from AdditionalInfo, ReceiptInfo and the payment
        /// list.
        /// </summary>
        private JVReceiptRootToMPC GetRootJsonSuperCard(string PDFbase64)
        {
            try {   
                JVReceiptRootToMPC json_root = new JVReceiptRootToMPC();

                string card_number = this.receipt.AdditionalInfo.LoyaltyCardNumber;
                string receipt_number = this.receipt.ReceiptInfo.ReceiptNo;
                // Both timestamps are formatted to whole seconds with a literal T here; the lines
                // below append .000 and the zzz offset, for example +01:00.
                string receipt_date = this.receipt.ReceiptInfo.ReceiptDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                string system_timestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                string pos_id = this.receipt.AdditionalInfo.SectorId;
                string pos_name = this.receipt.AdditionalInfo.SectorName;
                // Format #.0000 uses the current thread culture and always gives four decimals;
                // the # drops a zero integer part, so 0.5 becomes .5000 while 12.3 becomes
                // 12.3000.
                string receipt_amount = this.receipt.AdditionalInfo.ReceiptTotal.ToString("#.0000");
                string loyality_point = this.receipt.AdditionalInfo.LoyaltyPoint;

                VReceiptPaymentDetails = new VReceiptPaymentDetails();
                string payment_info = VReceiptPaymentDetails.GetPaymentsInfo(this.receipt.Payments);

                // DATES
                receipt_date += ".000" + this.receipt.ReceiptInfo.ReceiptDateTime.ToString("zzz", CultureInfo.InvariantCulture);
                system_timestamp += ".000" + DateTime.Now.ToString("zzz", CultureInfo.InvariantCulture);

                json_root.document_id = this.receipt.AdditionalInfo.TransactionCode;
                json_root.document_type = "bill";
                // The top-level data field is left empty; the content travels in document_file.
                json_root.data = string.Empty;

                //PDF FILE
                JVReceiptDocumentFile jvReceiptFile = new JVReceiptDocumentFile();
                jvReceiptFile.type = "application/pdf";
                jvReceiptFile.encoding = "base64";
                jvReceiptFile.data = PDFbase64;

                JVReceiptMetadata jvMeta = new JVReceiptMetadata();
                jvMeta.pan = card_number;
                jvMeta.receipt_id = receipt_number;
                jvMeta.receipt_type = "2";
                jvMeta.receipt_created = receipt_date;
                jvMeta.store_id = pos_id;
                jvMeta.store_name = pos_name;
                jvMeta.receipt_amount = receipt_amount;
                jvMeta.credit_points = loyality_point;
                jvMeta.payment_type = payment_info;
                jvMeta.transaction_type = "LPC";
                jvMeta.transaction_time = system_timestamp;
                // The receipt number fills both receipt_id and slip_id.
                jvMeta.slip_id = receipt_number;

                json_root.document_file = jvReceiptFile;
                json_root.metadata = jvMeta;

                return json_root;
            }
            catch
            {
                // Any exception while gathering fields yields null, which GeneratePdfRaw reports
                // as its JSON error.
                return null;
            }
        }

        /// <summary>
        /// Measuring entry point used by the constructor; it forwards to GeneratePdf unchanged.
        /// </summary>
        private int MeasureTestPdf(PDFVReceipt receipt, bool draw) {
            
            return GeneratePdf(receipt, draw);
        }

        /// <summary>
        /// Lays out the sections top to bottom in a fixed order. The fixed gaps added to pointer
        /// and the Liner calls run identically in both passes, so measured and drawn heights agree.
        /// Returns the footer's final line step, which the constructor adds as extra bottom space.
        /// </summary>
        private int GeneratePdf(PDFVReceipt receipt, bool draw)
        {
            // The caption block moves a copy of rect rather than rect itself, so only pointer
            // records its height; the next section re-anchors rect at pointer.
            this.GeneratePdfHeaderNOLogo(receipt.Header, draw);
            pointer += 15;
            this.Liner(draw);

            this.GeneratePdfHeaderSection(receipt.Header, draw);
            pointer += 15;
            this.Liner(draw);

            // ReceiptNo and Line1 go through the string overload, which adds no height when the
            // text is null or empty.
            this.GeneratePdfHeaderSection(receipt.ReceiptInfo.ReceiptNo, draw);
            pointer += 7;

            this.GeneratePdfHeaderSection(receipt.AdditionalInfo.Line1, draw);
            pointer += 15;
            this.Liner(draw);

            pointer += 5;
            this.GeneratePdfDEtailsSection_V3(receipt.ReceiptItems, draw);
            pointer += 5;
            this.Liner(draw);

            this.GeneratePdf_VATS(receipt.VATS, draw);
            pointer += 15;
            this.Liner(draw);
            
            // Total and payments follow each other with no separator line between them.
            this.GeneratePdfPayment_Total(receipt.Total, draw);
            this.GeneratePdfPayment_V2(receipt.Payments, draw);

            pointer += 5;
            this.Liner(draw); 
            
            int footer_lines = this.GeneratePdfFooter(receipt.Footer, draw);

            return footer_lines;
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the font family is already set
        /// for the measuring pass.
        /// </summary>
        string fontFamily = "Tahoma";

        /// <summary>
        /// Two-phase setup: a non-drawing pass measures the content while pdf is still null, then
        /// the page is created 350 wide. Its height is the cursor after that pass plus the footer's
        /// last step. Example: if the pass leaves pointer at 600 and the footer has 3 lines, the
        /// step returned is 21, so the page is 621 high.
        /// </summary>
        public PDF_RAW(PDFVReceipt receipt, NumberFormatInfo formatProvider)
        {
            this.receipt = receipt;
            this.formatProvider = formatProvider;

            pointer = 5;

            int calculate_heigth = MeasureTestPdf(receipt, false);

            // Margins of -5 pull the drawing rectangle inward by 5 on each side; the call also
            // resets pointer to 5 for the drawing pass.
            this.FormatPdfPaperSize(PaperKind.A4, 350, pointer + calculate_heigth, -5, -5);
        }

        /// <summary>
        /// Returns an empty string on success and the exception message otherwise.
        /// </summary>
        public string SavePdfFileAs(string path)
        {
            try
            {
                pdf.Save(path);
                return string.Empty;
            }
            catch (Exception x)
            {
                return x.Message;
            }
        }

        /// <summary>
        /// A width or height of zero or less keeps the size the chosen PaperKind gives; positive
        /// values replace it.
        /// </summary>
        private void FormatPdfPaperSize(PaperKind paperKind, float width, float heigth, int marginX, int marginY)
        {
            pdf = new C1PdfDocument();

            pdf.PaperKind = paperKind;

            pdf.PageSize = new SizeF(
                    width <= 0 ? pdf.PageSize.Width : width,
                    heigth <= 0 ? pdf.PageSize.Height : heigth);

            // rect starts as the page rectangle and is inflated by the margins, so negative values
            // shrink it.
            this.rect = pdf.PageRectangle;
            this.rect.Inflate(marginX, marginY);

            this.pointer = 5;
        }

        /// <summary>
        /// Each item takes two rows 18 units apart (13 * 0.75 truncated to 9, plus 9). The first
        /// row holds the uppercased bold name. The second has quantity-times-price on the left and
        /// the bold line total with tariff flag right-aligned. Items after the first get 5 extra
        /// units above them, so two items use 36 + 41 units, plus 15 after the loop.
        /// </summary>
        public void GeneratePdfDEtailsSection_V3(IList<PDFVReceiptItem> receipts, bool draw)
        {
            this.rect.Location = new PointF(5, pointer);
            

            float fontSize = 13f;
            Font font = new System.Drawing.Font(fontFamily, fontSize, FontStyle.Regular);
            Font font_bold = new System.Drawing.Font(fontFamily, fontSize, FontStyle.Bold);
            int Incremental = (int)(fontSize * 0.75f) + 6 + 3;

            StringFormat fmt = new StringFormat();

            int extraMargin = 0;
            //Money, Quantity
            foreach (var item in receipts)
            {
                fmt.Alignment = StringAlignment.Near;
                this.pointer += Incremental + extraMargin;
                this.rect.Offset(0, Incremental + extraMargin);
                if (draw)
                    pdf.DrawString(item.Name.ToUpper(), font_bold, Brushes.Black, rect, fmt);

                 fmt.Alignment = StringAlignment.Near;
                this.pointer += Incremental;
                this.rect.Offset(0, Incremental);
                if (draw)
                    pdf.DrawString("   " + ToTrimmedString(item.Quantity.ToString("N3", formatProvider)) + " " + item.Price.ToString("N2", formatProvider), font, Brushes.Black, rect, fmt);

                // A new format object is made for the right-aligned total; the next iteration sets
                // its Alignment back to Near before reuse.
                fmt = new StringFormat();
                fmt.Alignment = StringAlignment.Far;
                if (draw)
                    pdf.DrawString((item.Quantity * item.Price).ToString("N2", formatProvider) + " " + item.TarrifFlag, font_bold, Brushes.Black, rect, fmt);

                extraMargin = 5;
            }

            pointer += 15;
        }

        /// <summary>
        /// Draws the bold name on the left and Amount on the right in one row 24 units down (20 *
        /// 0.75 = 15, plus 9), then adds 10 more units; Amount is drawn as given.
        /// </summary>
        internal void GeneratePdfPayment_Total(PDFVReceiptPayment total, bool draw)
        {
            this.rect.Location = new PointF(5, pointer);

            float fontSize = 20f;
            Font font = new Font(fontFamily, fontSize, FontStyle.Regular);
            Font font_bold = new Font(fontFamily, fontSize, FontStyle.Bold);
            int Incremental = (int)(fontSize * 0.75f) + 6 + 3;

            StringFormat fmt = new StringFormat();

            fmt.Alignment = StringAlignment.Near;
            this.pointer += Incremental;
            this.rect.Offset(0, Incremental);

            if (draw)
                pdf.DrawString(total.Name.ToUpper(), font_bold, Brushes.Black, rect, fmt);

            fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Far;
            if (draw)
                pdf.DrawString(total.Amount, font, Brushes.Black, rect, fmt);

            pointer += 10;
        }

        /// <summary>
        /// Uses one row of 19 units per payment (14 * 0.75 truncated to 10, plus 9), with the name
        /// uppercased on the left and the amount on the right, then 15 units of spacing; an empty
        /// list adds only the 15.
        /// </summary>
        public void GeneratePdfPayment_V2(IList<PDFVReceiptPayment> payments, bool draw)
        {
            this.rect.Location = new PointF(5, pointer);

            float fontSize = 14f;
            Font font = new System.Drawing.Font(fontFamily, fontSize, FontStyle.Regular);
            int Incremental = (int)(fontSize * 0.75f) + 6 + 3;

            int y = Incremental;

            StringFormat fmt = new StringFormat();

            foreach (var pay in payments)
            {
                fmt.Alignment = StringAlignment.Near;

                y += Incremental;
                this.pointer += Incremental;
                this.rect.Offset(0, Incremental);

                if (draw)
                    pdf.DrawString(pay.Name.ToUpper(), font, Brushes.Black, rect, fmt);

                fmt = new StringFormat();
                fmt.Alignment = StringAlignment.Far;
                if (draw)
                    pdf.DrawString(pay.Amount, font, Brushes.Black, rect, fmt);

            }

            pointer += 15;
        }

        /// <summary>
        /// Uses the same row geometry as payments: 19 units per VAT line, DisplayNear on the left
        /// and DisplayFar right-aligned on the same row.
        /// </summary>
        public void GeneratePdf_VATS(IList<PDFVReceiptVAT> vats, bool draw)
        {
            this.rect.Location = new PointF(5, pointer);

            float fontSize = 14f;
            Font font = new System.Drawing.Font(fontFamily, fontSize, FontStyle.Regular);
            int Incremental = (int)(fontSize * 0.75f) + 6 + 3;

            int y = Incremental;

            StringFormat fmt = new StringFormat();

            string pay_line = string.Empty;
            foreach (var vat in vats)
            {
                fmt.Alignment = StringAlignment.Near;

                y += Incremental;
                this.pointer += Incremental;
                this.rect.Offset(0, Incremental);
                pay_line = vat.DisplayNear;

                // The VAT label is drawn as RTF, so DisplayNear is read as RTF text rather than
                // plain text.
                if (draw)
                    pdf.DrawStringRtf(pay_line, font, Brushes.Black, rect);

                fmt = new StringFormat();
                fmt.Alignment = StringAlignment.Far;
                if (draw)
                    pdf.DrawString(vat.DisplayFar, font, Brushes.Black, rect, fmt);
            }

            pointer += 15;
        }

        /// <summary>
        /// Each line is stepped down by the current increment; the increment then grows by 1 before
        /// the cursor advances, so the cursor runs one unit ahead of the rectangle per line.
        /// Starting at 18, three lines offset rect by 18, 19 and 20, advance pointer by 19, 20 and
        /// 21, and return 21; an empty footer returns 18.
        /// </summary>
        public int GeneratePdfFooter(IList<string> footer, bool draw)
        {
            rect.Location = new PointF(5, pointer);
            float fontSize = 12f;
            Font font = new Font(fontFamily, fontSize, FontStyle.Regular);
            int Incremental = (int)(fontSize * 0.75f) + 6 + 3;

            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Near;

            foreach (var item in footer)
            { 
                this.rect.Offset(0, Incremental);

                if (draw)
                   pdf.DrawString(item, font, Brushes.Black, rect, fmt);

                Incremental += 1;
                this.pointer += Incremental;
            }

            return Incremental;
        }


        private void GeneratePdfHeaderSection(string receiptInfo, bool draw)
        {
            if (string.IsNullOrEmpty(receiptInfo))
                return;

            rect.Location = new PointF(5, pointer);
            float fontSize = 13f;
            Font font = new Font(fontFamily, fontSize, FontStyle.Regular);
            int Incremental = (int)(fontSize * 0.75f) + 2;

            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;

            this.pointer += Incremental;
            this.rect.Offset(0, Incremental);

            if (draw)
                pdf.DrawString(receiptInfo, font, Brushes.Black, rect, fmt);
        }

        /// <summary>
        /// Draws the bold caption at the top of a local copy of rect and reserves 30 units for it.
        /// It then centers each sub-caption with a step that starts at 14 and grows by 1 per line,
        /// the cursor again moving one unit ahead of the copy as in the footer.
        /// </summary>
        private void GeneratePdfHeaderNOLogo(PDFVReceiptHeader header, bool draw)
        {
            RectangleF rectangle = this.rect;

            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;

            float size = 25;
            Font font = new Font(fontFamily, size, FontStyle.Bold);

            if (draw)
                pdf.DrawString(header.HeadCaption, font, Brushes.Black, rectangle, fmt);

            size = 11;
            int Incremental = (int)(size * 0.75f) + 6;

            font = new Font(fontFamily, size, FontStyle.Regular);

            rectangle.Offset(0, 30);
            pointer += 30;

            foreach (var subCaption in header.HeadSubCaptions)
            {
                rectangle.Offset(0, Incremental);

                if (draw)
                    pdf.DrawString(subCaption, font, Brushes.Black, rectangle, fmt);

                Incremental += 1;
                this.pointer += Incremental;
            }
        }
        private void GeneratePdfHeaderSection(PDFVReceiptHeader header, bool draw)
        {
            rect.Location = new PointF(5, pointer);
            float fontSize = 12f;
            Font font = new System.Drawing.Font(fontFamily, fontSize, FontStyle.Regular);
            int Incremental = (int)(fontSize * 0.75f) + 6;

            int y = Incremental;

            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;

            foreach (var text in header.HeaderSectionText)
            {

                y += Incremental;
                this.pointer += Incremental;
                this.rect.Offset(0, Incremental);

                if (draw)
                    pdf.DrawString(text, font, Brushes.Black, rect, fmt);
            }

        }

        /// <summary>
        /// Turns a formatted quantity into a right-aligned multiplier. Trailing fractional zeros
        /// and a bare separator are removed, the integer part is left-padded to 10 characters, and
        /// an x is appended. With a dot separator, 2.000 becomes nine spaces and 2x, and 1.500
        /// becomes nine spaces and 1.5x.
        /// </summary>
        private string ToTrimmedString(string value)
        {
            string strValue = value;
            // Zeros are trimmed only when a separator is present, so an integer string such as 10
            // keeps its zero.
            if (strValue.Contains(formatProvider.NumberDecimalSeparator))
            {
                strValue = strValue.TrimEnd('0');
                if (strValue.EndsWith(formatProvider.NumberDecimalSeparator))
                    strValue = strValue.TrimEnd(formatProvider.NumberDecimalSeparator.ToCharArray());
            }

            string first = string.Empty;
            string latter = string.Empty;

            try
            { first = strValue.Split(formatProvider.NumberDecimalSeparator.ToCharArray())[0]; }
            catch
            { first = strValue; }

            // With no fractional part left, Split yields one element, index 1 throws, and the
            // catch leaves latter empty.
            try
            { latter = formatProvider.NumberDecimalSeparator + strValue.Split(formatProvider.NumberDecimalSeparator.ToCharArray())[1]; }
            catch
            { latter = string.Empty; }

            return string.Format("{0,10}", first) + latter + "x";
        }

        /// <summary>
        /// Draws a gray rule 5 units below the cursor from x 5 to the rect width without advancing
        /// pointer; callers add the gap before calling it.
        /// </summary>
        private void Liner(bool draw)
        {
            this.rect.Location = new PointF(5, pointer);
            this.rect.Offset(0, 5);
            if (draw)
                this.pdf.DrawLine(Pens.Gray, 5, rect.Y, rect.Width, rect.Y);
        }
    }
}
