/*
 * Lays out a sales receipt on a narrow single-page PDF with the C1Pdf library and returns it as
 * base64 text, either bare or wrapped in a JSON document with receipt metadata. A caller
 * constructs the object with a number format, calls PDF_V4_Init with the receipt, then calls
 * GeneratePdf2Base64 or GeneratePdfRaw. Init runs the whole layout once with drawing off, only to
 * advance the shared vertical pointer. It uses the result as the page height for a fresh document,
 * and the later call draws for real. Every section method reads and advances pointer and
 * repositions the shared rect, so the call order in GeneratePdf fixes the layout.
 */
using C1.C1Pdf;
using Newtonsoft.Json;
using VR_API.CLASS_OBJECT;
using VR_API.JSON;
using VR_API.PDF;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VR_API.PDF
{
    /// <summary>
    /// Holds one document, one receipt and a running layout position, so an instance renders one
    /// receipt at a time, and the receipt is only set by PDF_V4_Init.
    /// </summary>
    public class PDF_RAW_v2
    {
        /// <summary>
        /// Replaced by a new instance each time FormatPdfPaperSize runs, so any reference taken
        /// earlier points at a discarded document.
        /// </summary>
        C1.C1Pdf.C1PdfDocument pdf;
        string fontFamily = "Tahoma";
        float fontSize = 13;
        /// <summary>
        /// Created in the constructor in Consolas; fontBoldHeader is 22 pt bold and is used for the
        /// heading and the total row, while fontSize (13) drives every line-height calculation.
        /// </summary>
        Font font;
        Font fontBold;
        Font fontBoldHeader;
        /// <summary>
        /// Shared drawing box: each section sets its Location to (5, pointer) and then offsets it
        /// down row by row; its width, from the page rectangle less margins, is what Far alignment
        /// right-aligns against.
        /// </summary>
        System.Drawing.RectangleF rect;

        /// <summary>
        /// Vertical layout position, advanced by every section whether or not it draws; after a
        /// non-drawing pass it equals the content height used for the page.
        /// </summary>
        int pointer = 0;
        PDFVReceipt receipt = null;
        /// <summary>
        /// Supplies the separators for item quantities and prices and the decimal separator that
        /// ToTrimmedString splits on.
        /// </summary>
        NumberFormatInfo formatProvider;
        IVReceiptPaymentDetails VReceiptPaymentDetails;

        /// <summary>
        /// Draws the receipt onto the document sized by PDF_V4_Init, sets document info and
        /// permissions, and converts it; a receipt that was never set yields an error result with
        /// empty Data instead of an exception.
        /// </summary>
        public MemoryStreamError GeneratePdf2Base64()
        {
            if (receipt == null)
            {
                return new MemoryStreamError
                {
                    Data = string.Empty,
                    MessageError = "Podaci o računu nisu definisani (receipt object is null)"
                };
            }

            GeneratePdf(receipt, true);
            PdfDetails();
            Pdf2Base64 pdfB = new Pdf2Base64();
            var outStream = pdfB.Converter(new PdfC1DocumentAppy(pdf));
            // An empty MessageError from the converter is taken as success; any other value is
            // passed through with empty Data.
            if (outStream.MessageError == string.Empty)
            {
                return new MemoryStreamError { Data = outStream.Data, MessageError = string.Empty };
            }
            else
            {
                return new MemoryStreamError { Data = string.Empty, MessageError = outStream.MessageError };
            }
        }

        /// <summary>
        /// Same drawing pass as GeneratePdf2Base64, but on success the base64 PDF is embedded in a
        /// JSON document; a null root, meaning some receipt field threw while building it, becomes
        /// an error result.
        /// </summary>
        public MemoryStreamError GeneratePdfRaw()
        {

            if (receipt == null)
            {
                return new MemoryStreamError
                {
                    Data = string.Empty,
                    MessageError = "Podaci o računu nisu definisani (receipt object is null)"
                };
            }

            GeneratePdf(receipt, true);
            PdfDetails();
            Pdf2Base64 pdfB = new Pdf2Base64();
            var outStream = pdfB.Converter(new PdfC1DocumentAppy(pdf));
            if (outStream.MessageError == string.Empty)
            {
                var jroot = GetRootJsonSuperCard(outStream.Data);
                if (jroot == null)
                {
                    return new MemoryStreamError
                    {
                        Data = string.Empty,
                        MessageError = "Kreiranje JSON objekta neuspešno (JSON generator error)"
                    };
                }

                var jsonString = JsonConvert.SerializeObject(jroot);
                return new MemoryStreamError { Data = jsonString, MessageError = string.Empty };
            }
            else
            {
                return new MemoryStreamError { Data = string.Empty, MessageError = outStream.MessageError };
            }
        }

        /// <summary>
        /// Runs after the drawing pass; it reads the receipt number for the title, forbids content
        /// and annotation edits and allows printing.
        /// </summary>
        private void PdfDetails()
        {
            pdf.DocumentInfo.Title = $"Kopija racuna {receipt.ReceiptInfo.ReceiptNo}";
            pdf.DocumentInfo.Author = "Albeno (c) 2020";
            pdf.DocumentInfo.Creator = $"Albeno ERP";
            pdf.DocumentInfo.Producer = $"EP";
            pdf.Security.AllowEditAnnotations = false;
            pdf.Security.AllowEditContent = false;
            pdf.Security.AllowPrint = true;
        }

        /// <summary>
        /// Builds the JSON root from the receipt's AdditionalInfo, ReceiptInfo and Payments plus
        /// the base64 PDF; any exception inside, such as one from a null AdditionalInfo, is
        /// swallowed and reported as null.
        /// </summary>
        private JVReceiptRootToMPC GetRootJsonSuperCard(string PDFbase64)
        {
            JVReceiptRootToMPC jroot = null;
            try
            {
                jroot = new JVReceiptRootToMPC();
                string strPan = receipt.AdditionalInfo.LoyaltyCardNumber;
                string strReceipt_Id = receipt.ReceiptInfo.ReceiptNo;
                string strReceipt_Created = receipt.ReceiptInfo.ReceiptDateTime.ToString(@"yyyy-MM-ddTHH:mm:ss");
                // Transfer time is the moment the JSON is built, not the receipt time.
                string strTransfer_Time = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss");
                string strStore_Id = receipt.AdditionalInfo.SectorId;
                string strStore_Name = receipt.AdditionalInfo.SectorName;
                // Formats with the current culture, so the decimal separator follows the machine;
                // under a dot-decimal culture 123.5 becomes 123.5000.
                string strReceipt_Amount = receipt.AdditionalInfo.ReceiptTotal.ToString("#.0000");
                string strCredit_Points = receipt.AdditionalInfo.LoyaltyPoint;

                VReceiptPaymentDetails = new VReceiptPaymentDetails();
                // Payment text comes from a helper stored in the VReceiptPaymentDetails field,
                // which is recreated on every call.
                string strpayment_type = VReceiptPaymentDetails.GetPaymentsInfo(receipt.Payments);

                // The offset follows the machine's time zone for each date,
                // giving for example "2024-01-31T14:05:00.000+01:00".
                strReceipt_Created += ".000" + receipt.ReceiptInfo.ReceiptDateTime.ToString("zzz", CultureInfo.InvariantCulture);
                strTransfer_Time += ".000" + DateTime.Now.ToString("zzz", CultureInfo.InvariantCulture);

                jroot.document_id = receipt.AdditionalInfo.TransactionCode;
                jroot.document_type = "bill";
                jroot.data = string.Empty;

                // File Data
                JVReceiptDocumentFile file = new JVReceiptDocumentFile();
                file.type = "application/pdf";
                file.encoding = "base64";
                file.data = PDFbase64;

                // MetaData
                JVReceiptMetadata meta = new JVReceiptMetadata();
                meta.pan = strPan;
                meta.receipt_id = strReceipt_Id;
                meta.receipt_type = "2";
                meta.receipt_created = strReceipt_Created;
                meta.store_id = strStore_Id;
                meta.store_name = strStore_Name;

                meta.receipt_amount = strReceipt_Amount;
                meta.credit_points = strCredit_Points;
                meta.payment_type = strpayment_type;
                meta.transaction_type = "LPC";
                meta.transaction_time = strTransfer_Time;
                // The receipt number fills both receipt_id and slip_id.
                meta.slip_id = strReceipt_Id;

                jroot.document_file = file;
                jroot.metadata = meta;
            }
            catch
            {
                return null;
            }

            return jroot;
        }

        /// <summary>
        /// Runs the layout without drawing so only pointer moves; the return value is the footer's
        /// final line height, not a page count.
        /// </summary>
        private int MeasureTestPdf(PDFVReceipt receipt, bool draw)
        {
            var pages = GeneratePdf(receipt, draw);
            return pages;
        }

        /// <summary>
        /// Measuring and drawing both go through this code, so a gap changed here changes the
        /// computed page height and the drawn positions together. The return value is
        /// GeneratePdfFooter's final line height.
        /// </summary>
        private int GeneratePdf(PDFVReceipt receipt, bool draw)
        {
            GeneratePdfHeaderNOLogo(receipt.Header, draw);
            pointer += 15;
            GeneratePdfHeaderSection(receipt.Header, draw);
            pointer += 15;
            // Skipped when the receipt number is null or empty, but the 7-point gap after it is
            // still added.
            GeneratePdfHeaderSection(receipt.ReceiptInfo.ReceiptNo, draw);
            pointer += 7;
            GeneratePdfHeaderSection(receipt.AdditionalInfo.Line1, draw);
            pointer += 15;
            pointer += 5;
            GeneratePdfDEtailsSection_V3(receipt.ReceiptItems, draw);
            pointer += 5;
            GeneratePdf_VATS(receipt.VATS, draw);
            pointer += 15;
            GeneratePdfPayment_Total(receipt.Total, draw);
            GeneratePdfPayment_V2(receipt.Payments, draw);
            pointer += 5;
            var pages = GeneratePdfFooter(receipt.Footer, draw);

            return pages;
        }

        /// <summary>
        /// Must be called before either Generate method. It stores the receipt, measures it with
        /// drawing off, and rebuilds the document 350 wide and as tall as the measured pointer plus
        /// the footer's last line height; a measured pointer of 400 with two footer lines gives 400
        /// + 20 = 420.
        /// </summary>
        public void PDF_V4_Init(PDFVReceipt receipt)
        {
            pdf.Clear();
            this.receipt = receipt;
            pointer = 5;

            // PDF Test
            var plen = MeasureTestPdf(receipt, false);

            // PDF Format
            FormatPdfPaperSize(PaperKind.A4, 350, pointer + plen, -5, -5);
        }

        /// <summary>
        /// The initial document gets the default A4 height because pointer is still 0 and
        /// FormatPdfPaperSize keeps the default for non-positive sizes.
        /// </summary>
        public PDF_RAW_v2(NumberFormatInfo formatProvider)
        {
            var fontfamily = "Consolas";
            font = new System.Drawing.Font(fontfamily, fontSize, System.Drawing.FontStyle.Regular);
            fontBold = new System.Drawing.Font(fontfamily, fontSize, System.Drawing.FontStyle.Regular);
            fontBoldHeader = new System.Drawing.Font(fontfamily, 22, System.Drawing.FontStyle.Bold);

            this.formatProvider = formatProvider;

            pdf = new C1.C1Pdf.C1PdfDocument();
            FormatPdfPaperSize(PaperKind.A4, 350, pointer, -5, -5);
        }

        /// <summary>
        /// Returns an empty string on success or the exception message on failure, so callers test
        /// the string rather than catch.
        /// </summary>
        public string SavePdfFileAs(string path)
        {
            try
            {
                pdf.Save(path);
                return string.Empty;
            }
            catch(Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Creates a new document each time, discarding any drawing; a width or height of zero or
        /// less keeps the A4 default for that side. Negative margins shrink the page rectangle
        /// through Inflate, so -5 takes 5 off each edge, and pointer is reset to 5.
        /// </summary>
        private void FormatPdfPaperSize(PaperKind paperKind, float width, float heigth, int marginX, int marginY)
        {
            pdf = new C1.C1Pdf.C1PdfDocument();
            pdf.PaperKind = paperKind;
            pdf.PageSize = new SizeF(width > 0 ? width : pdf.PageSize.Width, heigth > 0 ? heigth : pdf.PageSize.Height);
            rect = pdf.PageRectangle;
            rect.Inflate(marginX, marginY); // margine dokumenta (X, Y)
            pointer = 5;
        }

        /// <summary>
        /// Each item takes two rows: the upper-cased name, then the trimmed quantity and price on
        /// the left with the line total and tariff flag on the right. Items after the first get 5
        /// extra points above, so two items advance pointer by 18+18+23+18 plus the closing 15,
        /// which is 92.
        /// </summary>
        public void GeneratePdfDEtailsSection_V3(IList<PDFVReceiptItem> receipts, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            // 13 × 0.75 + 9 = 18.75, truncated to 18.
            var lineheight = (int)((fontSize * 0.75f) + 6 + 3);

            var stringformat = new StringFormat();
            int fiksno = 0;
            foreach (var rec in receipts)
            {
                stringformat.Alignment = StringAlignment.Near;
                pointer += lineheight + fiksno;
                rect.Offset(0, lineheight + fiksno);
                if (draw)
                    pdf.DrawString(rec.Name.ToUpper(), fontBold, Brushes.Black, rect, stringformat);
                stringformat.Alignment = StringAlignment.Near;
                pointer += lineheight;
                rect.Offset(0, lineheight);
                if (draw)
                    pdf.DrawString($"   {ToTrimmedString(rec.Quantity.ToString("N3", formatProvider))} {rec.Price.ToString("N2", formatProvider)}", font, Brushes.Black, rect, stringformat);

                stringformat = new StringFormat();
                stringformat.Alignment = StringAlignment.Far;

                if (draw)
                    pdf.DrawString((rec.Quantity * rec.Price).ToString("N2", formatProvider) + " " + rec.TarrifFlag, fontBold, Brushes.Black, rect, stringformat);
                fiksno = 5;
            }
            pointer += 15;
        }

        /// <summary>
        /// One 18-point row in the large bold font, with the name on the left and the preformatted
        /// Amount string on the right, then a 10-point gap; it adds no trailing 15 as the list
        /// sections do.
        /// </summary>
        internal void GeneratePdfPayment_Total(PDFVReceiptPayment total, bool draw)
        {
            rect.Location = new PointF(5, pointer);
            var lineheight = (int)((fontSize * 0.75f) + 6 + 3);
            var stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Near;
            pointer += lineheight;
            rect.Offset(0, lineheight);
            if (draw)
                pdf.DrawString(total.Name.ToUpper(), fontBoldHeader, Brushes.Black, rect, stringformat);

            stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Far;

            if (draw)
                pdf.DrawString(total.Amount, fontBoldHeader, Brushes.Black, rect, stringformat);
            pointer += 10;

        }

        /// <summary>
        /// One 18-point row per payment, name left and Amount right, plus 15 after the list; an
        /// empty list adds only the 15.
        /// </summary>
        public void GeneratePdfPayment_V2(IList<PDFVReceiptPayment> payments, bool draw)
        {
            rect.Location = new PointF(5, pointer);
            var lineheight = (int)((fontSize * 0.75f) + 6 + 3);
            var length = lineheight;
            var stringformat = new StringFormat();
            foreach (var pay in payments)
            {
                stringformat.Alignment = StringAlignment.Near;
                length += lineheight;
                pointer += lineheight;
                rect.Offset(0, lineheight);
                if (draw)
                    pdf.DrawString(pay.Name.ToUpper(), font, Brushes.Black, rect, stringformat);
                stringformat = new StringFormat();
                stringformat.Alignment = StringAlignment.Far;

                if (draw)
                    pdf.DrawString(pay.Amount, font, Brushes.Black, rect, stringformat);
            }
            pointer += 15;
        }

        /// <summary>
        /// Each VAT row draws DisplayNear as RTF and DisplayFar right-aligned in the same row; 18
        /// points per row plus 15 after the list.
        /// </summary>
        public void GeneratePdf_VATS(IList<PDFVReceiptVAT> vats, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            var lineheight = (int)((fontSize * 0.75f) + 6 + 3);
            var length = lineheight;
            var stringformat = new StringFormat();

            foreach (var item in vats)
            {
                stringformat.Alignment = StringAlignment.Near;
                length += lineheight;
                pointer += lineheight;
                rect.Offset(0, lineheight);

                string vatvalue = item.DisplayNear;
                if (draw)
                    pdf.DrawStringRtf(vatvalue, font, Brushes.Black, rect);
                stringformat = new StringFormat();
                stringformat.Alignment = StringAlignment.Far;
                if (draw)
                    pdf.DrawString(item.DisplayFar, font, Brushes.Black, rect, stringformat);
            }
            pointer += 15;
        }

        /// <summary>
        /// The step grows by one point per line: with a base of 18 the first footer line adds 19
        /// and the second 20. The return value is 18 plus the number of lines, so 18 for an empty
        /// footer, and PDF_V4_Init adds it to the page height as bottom room.
        /// </summary>
        public int GeneratePdfFooter(IList<string> footer, bool draw)
        {
            rect.Location = new PointF(5, pointer);
            var lineheight = (int)((fontSize * 0.75f) + 6 + 3);
            var stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Near;
            foreach (var line in footer)
            {
                rect.Offset(0, lineheight);
                if (draw)
                    pdf.DrawString(line, font, Brushes.Black, rect, stringformat);
                lineheight++;
                pointer += lineheight;
            }
            return lineheight;
        }

        private void GeneratePdfHeaderSection(string receiptInfo, bool draw)
        {
            if (string.IsNullOrEmpty(receiptInfo))
                return;
            rect.Location = new PointF(5, pointer);
            int lineheight = (int)((fontSize * 0.75f) + 2);
            var stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Center;
            pointer += lineheight;
            rect.Offset(0, lineheight);
            // title
            if (draw)
                pdf.DrawString(receiptInfo, font, Brushes.Black, rect, stringformat);
        }

        /// <summary>
        /// Draws from a copy of rect, so the shared rect is not moved here and only pointer carries
        /// the advance forward. Pointer moves 30 for the caption, then by a step that starts at 16
        /// and grows by one per subcaption, so three subcaptions add 30+16+17+18 = 81.
        /// </summary>
        private void GeneratePdfHeaderNOLogo(PDFVReceiptHeader header, bool draw)
        {
            var rec = rect;
            var stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Center;
            // title
            if (draw)
                pdf.DrawString(header.HeadCaption, fontBoldHeader, Brushes.Black, rec, stringformat);
            // write company details
            int linev = (int)((fontSize * 0.75f) +6);
            rec.Offset(0, 30);
            pointer += 30;
            foreach (var item in header.HeadSubCaptions)
            {
                rec.Offset(0, linev);
                if (draw)
                    pdf.DrawString(item, font, Brushes.Black, rec, stringformat);
                linev++;
                pointer += linev;
            }
        }

        /// <summary>
        /// Centres each HeaderSectionText line with a 15-point step (13 × 0.75 + 6 = 15.75,
        /// truncated).
        /// </summary>
        private void GeneratePdfHeaderSection(PDFVReceiptHeader header, bool draw)
        {
            rect.Location = new PointF(5, pointer);
            var lineheight = (int)((fontSize * 0.75f) + 6);
            var length = lineheight;
            var stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Center;
            foreach (var line in header.HeaderSectionText)
            {
                length += lineheight;
                pointer += lineheight;
                rect.Offset(0, lineheight);
                if (draw)
                    pdf.DrawString(line, font, Brushes.Black, rect, stringformat);
            }
        }

        /// <summary>
        /// Reformats an N3 quantity for the item row: trailing zeros and a bare separator are
        /// dropped, the integer part is right-aligned in 10 characters, and an x is appended. With
        /// a dot separator, 2.500 gives "         2.5x" and 3.000 gives "         3x".
        /// </summary>
        private string ToTrimmedString(string value)
        {
            string valTrim = value;

            if (valTrim.Contains(formatProvider.NumberDecimalSeparator))
            {
                valTrim = valTrim.TrimEnd('0');

                if (valTrim.EndsWith(formatProvider.NumberDecimalSeparator))
                {
                    // TrimEnd removes trailing characters found in the separator, leaving only the
                    // integer part, so "3." becomes "3".
                    valTrim = valTrim.TrimEnd(formatProvider.NumberDecimalSeparator.ToCharArray());
                }
            }

            var left = string.Empty;
            var decimals = string.Empty;

            try
            {
                left = valTrim.Split(formatProvider.NumberDecimalSeparator.ToCharArray())[0];
            }
            catch
            {
                left = valTrim;
            }
            try
            {
                // With no separator left, Split yields one element and index 1 throws; the catch
                // turns that into an empty decimal part.
                decimals = formatProvider.NumberDecimalSeparator + valTrim.Split(formatProvider.NumberDecimalSeparator.ToCharArray())[1];
            }
            catch
            {
                decimals = string.Empty;
            }

            return string.Format("{0,10}", left) + decimals + "x";
        }
    }
}
