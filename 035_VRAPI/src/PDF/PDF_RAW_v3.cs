/*
 * Lays out a retail receipt as one tall, narrow PDF page, then returns it either as base64 text or
 * wrapped in a JSON envelope that carries loyalty-card metadata. Layout takes two passes over the
 * same section methods. PDF_RAW_v3_Init runs them with draw false only to advance the shared
 * vertical cursor `pointer`, then sizes the page to the measured height; a public generate method
 * then runs them again with draw true. Every section reads and moves `pointer` and the shared box
 * `rect`, so sections must run in the fixed order GeneratePdf uses. Callers construct the object,
 * call PDF_RAW_v3_Init, then call GeneratePdf2Base64 or GeneratePdfRaw; errors come back in a
 * MemoryStreamError whose MessageError is empty on success.
 */
using C1.C1Pdf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;

namespace VR_API.PDF
{
    /// <summary>
    /// Each instance owns one PDF document whose state carries over between calls, so each render
    /// needs its own Init.
    /// </summary>
    public class PDF_RAW_v3
    {
        /// <summary>
        /// Created once in the constructor; each Init clears it rather than replacing it.
        /// </summary>
        private C1PdfDocument pdf;
        /// <summary>
        /// Box for the current row: each section moves its Location to (5, pointer) and offsets it
        /// down row by row, while its width stays the page width minus the margins.
        /// </summary>
        private RectangleF rect;
        /// <summary>
        /// Vertical cursor in points from the page top; sections only add to it, and
        /// FormatPdfPaperSize resets it to 5.
        /// </summary>
        private int pointer = 0;
        /// <summary>
        /// Set by PDF_RAW_v3_Init; while it is null, both generate methods return an error instead
        /// of drawing.
        /// </summary>
        private VR_API.CLASS_OBJECT.PDFVReceipt receipt = null;
        private NumberFormatInfo formatProvider;
        private VR_API.CLASS_OBJECT.IVReceiptPaymentDetails VReceiptPaymentDetails;
        private static string fontFamily = "Tahoma";
        /// <summary>
        /// Built once per instance from the static family name and shared by every section; each
        /// field name gives the point size.
        /// </summary>
        private Font font11f = new System.Drawing.Font(fontFamily, 11, FontStyle.Regular);
        private Font font12f = new System.Drawing.Font(fontFamily, 12, FontStyle.Regular);
        private Font font13f = new System.Drawing.Font(fontFamily, 13, FontStyle.Regular);
        private Font fontBold13f = new System.Drawing.Font(fontFamily, 13, FontStyle.Bold);
        private Font font14f = new System.Drawing.Font(fontFamily, 14, FontStyle.Regular);
        private Font font20f = new System.Drawing.Font(fontFamily, 20, FontStyle.Regular);
        private Font fontBold20f = new System.Drawing.Font(fontFamily, 20, FontStyle.Bold);
        private Font font25F = new System.Drawing.Font(fontFamily, 25, FontStyle.Bold);

        public VR_API.CLASS_OBJECT.MemoryStreamError GeneratePdf2Base64()
        {
            if (receipt == null)
            {
                return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = string.Empty, MessageError = "Podaci o računu nisu definisani (receipt object is null)" };
            }

            // Drawing pass; it needs a fresh PDF_RAW_v3_Init before each call, since only Init
            // clears the document and resets pointer to 5.
            int PDFLength = GeneratePdf(receipt, true);
            PdfDetails();

            VR_API.CLASS_OBJECT.Pdf2Base64 Pdf2Base64 = new CLASS_OBJECT.Pdf2Base64();
            // Title and permissions are set before the document is handed to the converter.
            VR_API.CLASS_OBJECT.MemoryStreamError PDF = Pdf2Base64.Converter(new CLASS_OBJECT.PdfC1DocumentAppy(pdf));

            // An empty MessageError is the success signal; any other text is passed on with empty
            // Data.
            if (PDF.MessageError == string.Empty) {
                return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = PDF.Data, MessageError = string.Empty };
            }

            return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = string.Empty, MessageError = PDF.MessageError };
        }

        /// <summary>
        /// Same drawing and encoding as GeneratePdf2Base64, but the base64 PDF is returned inside a
        /// serialized JSON envelope.
        /// </summary>
        public VR_API.CLASS_OBJECT.MemoryStreamError GeneratePdfRaw()
        {
            if (receipt == null)
            {
                return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = string.Empty, MessageError = "Podaci o računu nisu definisani (receipt object is null)" };
            }

            int PDFLength = GeneratePdf(receipt, true);
            PdfDetails();

            VR_API.CLASS_OBJECT.Pdf2Base64 Pdf2Base64 = new CLASS_OBJECT.Pdf2Base64();
            VR_API.CLASS_OBJECT.MemoryStreamError PDF = Pdf2Base64.Converter(new CLASS_OBJECT.PdfC1DocumentAppy(pdf));

            if (PDF.MessageError == string.Empty)
            {
                // Null means building the envelope threw, for example when receipt.AdditionalInfo
                // is null.
                VR_API.JSON.JVReceiptRootToMPC res = GetRootJsonSuperCard(PDF.Data);

                if (res == null) {
                    return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = string.Empty, MessageError = "Kreiranje JSON objekta neuspešno (JSON generator error)" };
                }

                string JSON = JsonConvert.SerializeObject(res);

                return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = JSON, MessageError = string.Empty };
            }


            return new VR_API.CLASS_OBJECT.MemoryStreamError { Data = string.Empty, MessageError = PDF.MessageError };
        }

        /// <summary>
        /// Relies on the caller's null check on receipt, because the title includes the receipt
        /// number; printing stays allowed while content and annotation editing are turned off.
        /// </summary>
        private void PdfDetails() {
            pdf.DocumentInfo.Title = "Kopija racuna " + receipt.ReceiptInfo.ReceiptNo;
            pdf.DocumentInfo.Author = "Receiptory (c) 2020";
            pdf.DocumentInfo.Creator = "Receiptory ERP";
            pdf.DocumentInfo.Producer = "RC";
            pdf.Security.AllowEditAnnotations = false;
            pdf.Security.AllowEditContent = false;
            pdf.Security.AllowPrint = true;
        }

        /// <summary>
        /// Builds the loyalty envelope around the base64 PDF, returning null instead of throwing if
        /// any field access or formatting fails.
        /// </summary>
        private VR_API.JSON.JVReceiptRootToMPC GetRootJsonSuperCard(string PDFbase64) {
            try
            {
                VR_API.JSON.JVReceiptRootToMPC res = new JSON.JVReceiptRootToMPC();
                string LoyaltyCard = receipt.AdditionalInfo.LoyaltyCardNumber;
                string ReceiptNo = receipt.ReceiptInfo.ReceiptNo;
                // Wall-clock text without an offset; the offset is appended below.
                string ReceiptDateTime = receipt.ReceiptInfo.ReceiptDateTime.ToString(@"yyyy-MM-ddTHH:mm:ss");
                string ReceiptDateTimeNow = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss");
                string SectorID = receipt.AdditionalInfo.SectorId;
                string SectorName = receipt.AdditionalInfo.SectorName;
                // "#.0000" always gives four decimals but drops a zero integer part: 123.5 becomes
                // "123.5000" and 0.5 becomes ".5000"; the decimal mark follows the current culture
                // because no provider is passed.
                string Total = receipt.AdditionalInfo.ReceiptTotal.ToString("#.0000");
                string Points = receipt.AdditionalInfo.LoyaltyPoint;
                VReceiptPaymentDetails = new CLASS_OBJECT.VReceiptPaymentDetails();
                // The helper field is replaced on each call and is only used here.
                string GetPaymentsInfo = VReceiptPaymentDetails.GetPaymentsInfo(receipt.Payments);

                // Each time gets its own UTC offset, taken from the local time zone at that moment.
                // Seconds are padded with ".000" milliseconds.
                ReceiptDateTime += ".000" + new DateTimeOffset(receipt.ReceiptInfo.ReceiptDateTime).ToString("zzz");
                // Example: "14:05:09" becomes "14:05:09.000+01:00" when the local offset is one
                // hour east.
                ReceiptDateTimeNow += ".000" + DateTimeOffset.Now.ToString("zzz");

                // Copy values

                res.document_id = receipt.AdditionalInfo.TransactionCode;
                // Fixed envelope values; data stays empty because the PDF travels in
                // document_file.
                res.document_type = "bill";
                res.data = string.Empty;

                res.document_file = new VR_API.JSON.JVReceiptDocumentFile
                {
                    type = "application/pdf",
                    encoding = "base64",
                    data = PDFbase64
                };

                // receipt_id and slip_id both carry the receipt number; receipt_created is the
                // receipt's own time, while transaction_time is when this envelope is built.
                res.metadata = new JSON.JVReceiptMetadata
                {
                    pan = LoyaltyCard,
                    receipt_id = ReceiptNo,
                    receipt_type = "2",
                    receipt_created = ReceiptDateTime,
                    store_id = SectorID,
                    store_name = SectorName,
                    receipt_amount = Total,
                    credit_points = Points,
                    payment_type = GetPaymentsInfo,
                    transaction_type = "LPC",
                    transaction_time = ReceiptDateTimeNow,
                    slip_id = ReceiptNo
                };

                return res;
            }
            catch
            {
                // The exception is swallowed; GeneratePdfRaw turns the null into its JSON error
                // message.
                return null;
            }
        }

        /// <summary>
        /// Used by Init for the measuring run with draw false.
        /// </summary>
        private int MeasureTestPdf(CLASS_OBJECT.PDFVReceipt receipt, bool draw)
        {
            return GeneratePdf(receipt, draw);
        }

        /// <summary>
        /// Runs every section top to bottom, each starting at pointer and leaving pointer below its
        /// content; with draw false nothing is drawn, but pointer ends where a drawing pass would
        /// leave it. Returns only the footer's last row height, not the total height.
        /// </summary>
        private int GeneratePdf(CLASS_OBJECT.PDFVReceipt receipt, bool draw)
        {
            GeneratePdfHeaderNOLogo(receipt.Header, draw);
            // Liner draws 5 points under pointer without moving it, so these fixed gaps give each
            // divider room.
            pointer += 15;
            Liner(draw);

            GeneratePdfHeaderSection(receipt.Header, draw);
            pointer += 15;
            Liner(draw);

            // The receipt number and Line1 are each skipped when empty, but the 7-point gap
            // between them is still added.
            GeneratePdfHeaderSection(receipt.ReceiptInfo.ReceiptNo, draw);
            pointer += 7;
            GeneratePdfHeaderSection(receipt.AdditionalInfo.Line1, draw);
            pointer += 15;
            Liner(draw);

            pointer += 5;
            GeneratePdfDEtailsSection_V3(receipt.ReceiptItems, draw);
            pointer += 5;

            Liner(draw);

            GeneratePdf_VATS(receipt.VATS, draw);

            pointer += 15;
            Liner(draw);

            GeneratePdfPayment_Total(receipt.Total, draw);
            GeneratePdfPayment_V2(receipt.Payments, draw);

            pointer += 5;
            Liner(draw);
            int PrintableArea = GeneratePdfFooter(receipt.Footer, draw);


            return PrintableArea;
        }


        /// <summary>
        /// Prepares the instance for one receipt: clears earlier drawing, measures with a dry run,
        /// then resizes the page to fit.
        /// </summary>
        public void PDF_RAW_v3_Init(CLASS_OBJECT.PDFVReceipt receipt)
        {
            if (pdf != null)
                pdf.Clear();

            this.receipt = receipt;
            // Same start value that FormatPdfPaperSize restores, so both passes lay out
            // identically.
            pointer = 5;

            int PDFLength = MeasureTestPdf(receipt, false);
            // The height is computed before the call resets pointer: if pointer reaches 600 and
            // the last footer row is 21, the page becomes 350 by 621 points.
            FormatPdfPaperSize(PaperKind.A4, 350, pointer + PDFLength, -5, -5);
        }

        /// <summary>
        /// Stores the number format used for item quantities and prices; the page starts 350 wide,
        /// and since pointer is 0 here the height is left unchanged.
        /// </summary>
        public PDF_RAW_v3(NumberFormatInfo formatProvider)
        {
            this.formatProvider = formatProvider;
            this.pdf = new C1PdfDocument();
            FormatPdfPaperSize(PaperKind.A4, 350, pointer, -5, -5);
        }

        /// <summary>
        /// Returns an empty string on success or the exception message otherwise, matching the
        /// MessageError convention.
        /// </summary>
        public string SavePdfFileAs(string path)
        {
            try
            {
                pdf.Save(path);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }


        /// <summary>
        /// A width or height of zero or less keeps the page's current value for that dimension.
        /// </summary>
        private void FormatPdfPaperSize(PaperKind paperKind, float width, float heigth, int marginX, int marginY)
        {
            pdf.PaperKind = paperKind;
            pdf.PageSize = new SizeF(width > 0 ? width : pdf.PageSize.Width, heigth > 0 ? heigth : pdf.PageSize.Height);

            rect = pdf.PageRectangle;
            // Negative amounts shrink the box by 5 points on every edge, making it 10 points
            // narrower and shorter than PageRectangle.
            rect.Inflate(marginX, marginY);
            pointer = 5;
        }

        /// <summary>
        /// Each item takes two rows: the upper-cased name in bold, then quantity and unit price on
        /// the left with line total and tariff flag on the right.
        /// </summary>
        public void GeneratePdfDEtailsSection_V3(IList<CLASS_OBJECT.PDFVReceiptItem> receipts,  bool draw)
        {
            rect.Location = new PointF(5, pointer);

            double fontsize = 13;
            // Row step for 13-point text: (int)(13*0.75) = 9, plus 6 and 3, gives 18 points.
            int realHeight = (int)(fontsize * 0.75) + 6 + 3;
            StringFormat format = new System.Drawing.StringFormat();
            // Zero for the first item and 5 afterwards, so item steps are 18 and then 23 points.
            int MarginI = 0;

            foreach (var rec in receipts)
            {
                // Needed because format is replaced by a right-aligned instance later in each
                // iteration.
                format.Alignment = StringAlignment.Near;

                pointer += realHeight + MarginI;
                rect.Offset(0, realHeight + MarginI);

                if (draw)
                    pdf.DrawString(rec.Name.ToUpper(), fontBold13f, System.Drawing.Brushes.Black, rect, format);



                format.Alignment = StringAlignment.Near;
                pointer += realHeight;
                rect.Offset(0, realHeight);
                
                // With a comma separator, 1.5 pieces at 120 print as the padded "1,5x" followed by
                // " 120,00".
                if (draw)
                    pdf.DrawString("   " + ToTrimmedString(rec.Quantity.ToString("N3", formatProvider)) + " " + rec.Price.ToString("N2", formatProvider), font13f, System.Drawing.Brushes.Black, rect, format);


                // Drawn on the same row as the quantity text, since rect is not moved first.
                format = new StringFormat();
                format.Alignment = StringAlignment.Far;

                if (draw)
                    pdf.DrawString((rec.Quantity * rec.Price).ToString("N2", formatProvider) + " " + rec.TarrifFlag, fontBold13f, System.Drawing.Brushes.Black, rect, format);

                MarginI = 5;
            }

            pointer += 15;
        }


        /// <summary>
        /// One row of 20-point text, bold label left and amount right; step (int)(20*0.75)+9 = 24
        /// points, then 10 more below.
        /// </summary>
        internal void GeneratePdfPayment_Total(CLASS_OBJECT.PDFVReceiptPayment total, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            double fontsize = 20;
            int realHeight = (int)(fontsize * 0.75) + 6 + 3;
            StringFormat format = new System.Drawing.StringFormat();
            format.Alignment = StringAlignment.Near;
            pointer += realHeight;
            rect.Offset(0, realHeight);
            if (draw)
                pdf.DrawString(total.Name.ToUpper(), fontBold20f, System.Drawing.Brushes.Black, rect, format);



            format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            if (draw)
                pdf.DrawString(total.Amount, font20f, System.Drawing.Brushes.Black, rect, format);

            pointer += 10;
        }


        /// <summary>
        /// One 19-point row per payment, from (int)(14*0.75)+9; an empty list adds only the final
        /// 15-point gap.
        /// </summary>
        public void GeneratePdfPayment_V2(IList<CLASS_OBJECT.PDFVReceiptPayment> payments, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            double fontsize = 14;
            int realHeight = (int)(fontsize * 0.75) + 6 + 3;
            int height = realHeight;
            StringFormat format = new System.Drawing.StringFormat();

            foreach (var rec in payments)
            {
                format.Alignment = StringAlignment.Near;
                height += realHeight;
                pointer += realHeight;
                rect.Offset(0, realHeight);
                if (draw)
                    pdf.DrawString(rec.Name.ToUpper(), font14f, System.Drawing.Brushes.Black, rect, format);



                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                    pdf.DrawString(rec.Amount, font14f, System.Drawing.Brushes.Black, rect, format);
            }
            pointer += 15;
        }

        /// <summary>
        /// One 19-point row per VAT line; the left text goes through the RTF renderer, so
        /// DisplayNear may carry RTF markup, while DisplayFar is plain and right-aligned.
        /// </summary>
        public void GeneratePdf_VATS(IList<CLASS_OBJECT.PDFVReceiptVAT> vats, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            double fontsize = 14;
            int realHeight = (int)(fontsize * 0.75) + 6 + 3;
            int height = realHeight;
            StringFormat format = new System.Drawing.StringFormat();

            foreach (var rec in vats)
            {
                format.Alignment = StringAlignment.Near;
                height += realHeight;
                pointer += realHeight;
                rect.Offset(0, realHeight);

                string toPrint = rec.DisplayNear;


                if (draw)
                    pdf.DrawStringRtf(toPrint, font14f, System.Drawing.Brushes.Black, rect);



                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                        pdf.DrawString(rec.DisplayFar, font14f, System.Drawing.Brushes.Black, rect, format);
            }
            pointer += 15;
        }

        /// <summary>
        /// Left-aligned 12-point lines, each row one point taller than the one before.
        /// </summary>
        public int GeneratePdfFooter(IList<string> footer, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            float fsizeList = 12;
            int realHeight = (int)(fsizeList * 0.75) + 6 + 3;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            foreach (var item in footer)
            {
                rect.Offset(0, realHeight);
                if (draw)
                    pdf.DrawString(item, font12f, System.Drawing.Brushes.Black, rect, format);
                // The box moves by the height before this increment and pointer by the height
                // after it: with three lines the box steps 18, 19, 20 while pointer grows by 19,
                // 20, 21.
                realHeight++;
                pointer += realHeight;
            }



            // 18 plus one per footer line, for example 21 for three lines.
            return realHeight;
        }

        private void GeneratePdfHeaderSection(string receiptInfo, bool draw)
        {
            // Null or empty text draws nothing and leaves pointer untouched.
            if (string.IsNullOrEmpty(receiptInfo))
                return;

            rect.Location = new PointF(5, pointer);

            double fontsize = 13;
            // Tighter step than other sections: (int)(13*0.75)+2 = 11 points.
            int realHeight = (int)(fontsize * 0.75) + 2;
            StringFormat format = new System.Drawing.StringFormat();
            format.Alignment = StringAlignment.Center;
            pointer += realHeight;
            rect.Offset(0, realHeight);
            if (draw)
                pdf.DrawString(receiptInfo, font13f, System.Drawing.Brushes.Black, rect, format);
        }

        /// <summary>
        /// Draws the 25-point bold caption at the top of the current box, then centered 11-point
        /// sub-captions below it.
        /// </summary>
        private void GeneratePdfHeaderNOLogo(CLASS_OBJECT.PDFVReceiptHeader header, bool draw)
        {
            // Works on a copy, so rect itself is left where it was.
            RectangleF r = rect;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            float fsizeList = 25;

            //now draw header text
            if (draw)
                pdf.DrawString(header.HeadCaption, font25F, System.Drawing.Brushes.Black, r, format);

            // Sub-caption step starts at (int)(11*0.75)+6 = 14 points.
            fsizeList = 11;
            int realHeight = (int)(fsizeList * 0.75) + 6;

            // 30 points reserved under the caption, in both the copy and the cursor.
            r.Offset(0, 30);
            pointer += 30;
            foreach (var item in header.HeadSubCaptions)
            {
                r.Offset(0, realHeight);
                if (draw)
                    pdf.DrawString(item, font11f, System.Drawing.Brushes.Black, r, format);
                // As in the footer, the copy moves by 14, 15, … while pointer moves by 15, 16, ….
                realHeight++;
                pointer += realHeight;
            }
        }

        /// <summary>
        /// One centered 15-point row per entry of HeaderSectionText.
        /// </summary>
        private void GeneratePdfHeaderSection(CLASS_OBJECT.PDFVReceiptHeader header, bool draw)
        {
            rect.Location = new PointF(5, pointer);

            float fsizeList = 12;
            int realHeight = (int)(fsizeList * 0.75) + 6;

            int height = realHeight;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            foreach (var item in header.HeaderSectionText)
            {
                height += realHeight;
                pointer += realHeight;
                rect.Offset(0, realHeight);
                if (draw)
                    pdf.DrawString(item, font12f, System.Drawing.Brushes.Black, rect, format);
            }
        }

        /// <summary>
        /// Strips trailing decimal zeros from a quantity, drops a bare separator, right-aligns the
        /// integer part in 10 characters and appends "x".
        /// </summary>
        private string ToTrimmedString(string value)
        {
            string _value = value;
            // Only strings containing the separator are trimmed, so an integer like "10" keeps its
            // zero.
            if (_value.Contains(formatProvider.NumberDecimalSeparator))
            {
                _value = _value.TrimEnd('0');
                if (_value.EndsWith(formatProvider.NumberDecimalSeparator))
                    _value = _value.TrimEnd(formatProvider.NumberDecimalSeparator.ToCharArray());
            }

            string VPart = string.Empty;
            string DPart = string.Empty;
            try
            {
                VPart = _value.Split(formatProvider.NumberDecimalSeparator.ToCharArray())[0];
            }
            catch
            {
                VPart = _value;
            }


            try
            {
                // Throws when no separator remains (for example "2,000" trimmed to "2"); the catch
                // then leaves the decimal part empty, giving nine spaces then "2x".
                DPart = formatProvider.NumberDecimalSeparator + _value.Split(formatProvider.NumberDecimalSeparator.ToCharArray())[1];
            }
            catch
            {
                DPart = string.Empty;
            }

            // "{0,10}" left-pads the integer part to 10 characters so quantities line up in the
            // item rows.
            return string.Format("{0,10}", VPart) + DPart + "x";
        }

        /// <summary>
        /// Draws a gray divider 5 points below pointer from x = 5 to the box's width, without
        /// advancing pointer; the next section resets rect anyway.
        /// </summary>
        private void Liner(bool draw)
        {
            rect.Location = new PointF(5, pointer);

            rect.Offset(0, 5);

            if (draw)
                pdf.DrawLine(Pens.Gray, 5, rect.Y, rect.Width, rect.Y);
        }
    }
}
