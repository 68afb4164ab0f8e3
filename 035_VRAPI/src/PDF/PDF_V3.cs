/*
 * Lays out a receipt on one tall PDF page by running the same layout code twice. The public
 * constructor runs GeneratePdf with drawing switched off, only to move the vertical cursor through
 * every section. It then builds a page 350 units wide whose height is that cursor plus the
 * footer's final line step, and resets the cursor to 5. GenerateTestPdf reruns the same section
 * sequence with drawing on and hands the finished document to a saver from PdfSaveFactory. Each
 * section starts at the shared cursor, moves the shared rectangle down by steps computed from its
 * font size, and leaves the cursor below its last row, so the sections must run in the order
 * GeneratePdf calls them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.C1Pdf;
using System.Drawing;
using VR_API.ENUM;
using System.Globalization;
using VR_API.CLASS_OBJECT;
using System.Drawing.Printing;

namespace VR_API.PDF
{
    public class PDF_V3
    {
        /// <summary>
        /// Created only by FormatPdfPaperSize, so it is still null during the constructor's
        /// measuring pass; that pass works because every drawing call is guarded by the draw flag.
        /// </summary>
        protected C1PdfDocument pdf;
        /// <summary>
        /// Shared drawing rectangle: each section moves its Location to the cursor and offsets it
        /// down row by row, and FormatPdfPaperSize resets it to the page rectangle.
        /// </summary>
        protected RectangleF rect;
        /// <summary>
        /// Vertical cursor in page units. Sections read it as their start and add their row
        /// heights, so its value after the measuring pass sets the page height.
        /// </summary>
        protected int pointer;
        protected PDFVReceipt receipt;
        /// <summary>
        /// Drives the N3 quantity and N2 price formatting, and supplies the decimal separator that
        /// ToTrimmedString trims around.
        /// </summary>
        private NumberFormatInfo formatProvider;
        protected IVReceiptConfiguration vReceiptConfiguration;
        /// <summary>
        /// Used by every section except GeneratePdfPayment_Total, which names the family literally.
        /// </summary>
        private string fontFamily = "Tahoma";

        public PDF_V3(PDFVReceipt receipt, NumberFormatInfo formatProvider, IVReceiptConfiguration vReceiptConfiguration)
        {
            this.receipt = receipt;
            this.formatProvider = formatProvider;
            this.vReceiptConfiguration = vReceiptConfiguration;
            // Start position for the measuring pass; FormatPdfPaperSize sets it to 5 again before
            // drawing.
            this.pointer = 5;

            // Measuring pass: with draw false nothing is rendered, but pointer ends below the
            // footer and the return value is the footer's last line step.
            int receiptLength = this.MeasureTestPdf(receipt, false);

            // Example: if measuring leaves pointer at 600 and the footer returns 21, the page is
            // 350 by 621. This call also creates the document and resets pointer, so the drawing
            // pass starts from the top again.
            this.FormatPdfPaperSize(PaperKind.A4, 350, pointer + receiptLength, -5, -5);
        }

        /// <summary>
        /// For a subclass that lays out its own content and sizes the page itself.
        /// </summary>
        protected PDF_V3()
        {
        }

        /// <summary>
        /// Metod is measures the length of the PDF receipt and draws Pdf 
        /// receipt based on parameters
        /// </summary>
        /// <returns>Returns VReceiptError structure</returns>
        public VReceiptError GenerateTestPdf()
        {
            // A missing receipt is reported as a StructuralError result with Ok_Web false rather
            // than thrown.
            if (this.receipt == null)
            {
                return new VReceiptError
                {
                    Message = "PDFVReceipt object is not defined (null)",
                    Ok_Web = false,
                    Ok_Sql = VReceiptSqlErrorType.SqlNone,
                    VReceiptResponseTransaction = VReceiptResponseTransactionFlag.StructuralError
                };
            }

            // Drawing pass over the page the constructor sized; its return value is not needed
            // here.
            this.GeneratePdf(receipt, true);

            // The saver is chosen from the configuration. It receives the document wrapped
            // together with the receipt number, and also the receipt itself.
            ISavePdf save = PdfSaveFactory.Create(this.vReceiptConfiguration, new PdfC1DocumentAppy(this.pdf, this.receipt.ReceiptInfo.ReceiptNo), receipt);

            // The chosen saver's error structure goes straight back to the caller.
            return save.Save();
        }

        private int MeasureTestPdf(PDFVReceipt receipt, bool draw)
        {
            // Routes the constructor's measuring pass through the same layout routine as drawing,
            // so the measured height and the drawn height stay in step.
            return this.GeneratePdf(receipt, draw);
        }

        /// <summary>
        /// Both passes go through here, so any layout change alters the measured page height as
        /// well as the drawing. The public constructor calls this through MeasureTestPdf, so an
        /// override runs before the derived constructor's body and cannot rely on fields set there.
        /// </summary>
        protected virtual int GeneratePdf(PDFVReceipt receipt, bool draw)
        {
            this.GeneratePdfHeaderNOLogo(receipt.Header, draw);
            // Gaps between sections are added here, not inside the section methods; Liner draws 5
            // below the cursor but does not move it.
            this.pointer += 15;
            this.Liner(draw);
            this.GeneratePdfHeaderSection(receipt.Header, draw);
            this.pointer += 15;
            this.Liner(draw);
            this.GeneratePdfHeaderSection(receipt.ReceiptInfo, draw);
            this.pointer += 15;
            this.Liner(draw);
            this.pointer += 5;
            this.GeneratePdfDEtailsSection_V3(receipt.ReceiptItems, draw);
            this.pointer += 5;
            this.Liner(draw);

            // The VAT rows, the total and the payments follow the items. No gap is added between
            // the total and the payments, so the payments start right below the total's trailing
            // 10.
            this.GeneratePdf_VATS(receipt.VATS, draw);
            this.pointer += 15;
            this.Liner(draw);

            this.GeneratePdfPayment_Total(receipt.Total, draw);

            this.GeneratePdfPayment_V2(receipt.Payments, draw);

            this.pointer += 5;
            this.Liner(draw);

            // Only the footer's last line step is returned, not the receipt height; the caller
            // adds it to pointer as room at the bottom.
            int footerLength = this.GeneratePdfFooter(receipt.Footer, draw);

            return footerLength;
        }

        /// <summary>
        /// Format the various paper sizes.  
        /// </summary>
        /// <param name="paperKind">Paper kind specified by the System.Drawing.Printing.PaperKind enumeration.</param>
        /// <param name="width"> specify width of the pdf document</param>
        protected void FormatPdfPaperSize(PaperKind paperKind, float width, float heigth, int marginX, int marginY)
        {
            // Each call replaces the document, discarding anything drawn on the previous one.
            this.pdf = new C1PdfDocument();

            this.pdf.PaperKind = paperKind;
            // PageSize overrides the A4 dimensions set just above; a width or height of 0 or less
            // keeps the dimension the document already has.
            this.pdf.PageSize = new SizeF(width > 0 ? width : pdf.PageSize.Width, heigth > 0 ? heigth : pdf.PageSize.Height);

            // Port margins
            this.rect = this.pdf.PageRectangle;
            // Negative values shrink the rectangle: -5, -5 moves each side in by 5, so its width
            // is the page width minus 10.
            this.rect.Inflate(marginX, marginY);

            // Resets the cursor so that a following GeneratePdf starts from the top.
            this.pointer = 5;
        }

        #region --Private Methods--

        /// <summary>
        /// Genereate PdfDEtailsSection_V3
        /// </summary>
        public void GeneratePdfDEtailsSection_V3(IList<PDFVReceiptItem> receipts, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 13f;
            Font fontRegular = new Font(fontFamily, fSize, FontStyle.Regular);
            Font fontBold = new Font(fontFamily, fSize, FontStyle.Bold);

            // (int)(13 × 0.75) + 6 + 3 = 9 + 9 = 18 units per row.
            int pLength = (int)(fSize * 0.75) + 6 + 3;
            StringFormat format = new StringFormat();

            string tonStr = string.Empty;
            int tonIndxNo = 0;

            // Each item takes two rows: its name, then a row with quantity and unit price on the
            // left and the line amount on the right. The first item moves down 18 + 18 = 36, and
            // every later item moves 41 because 5 extra is added before its name.
            foreach (PDFVReceiptItem sc in receipts)
            {
                // Needed because the previous iteration left format replaced by a far-aligned
                // StringFormat.
                format.Alignment = StringAlignment.Near;
                this.pointer += pLength + tonIndxNo;
                this.rect.Offset(0, pLength + tonIndxNo);
                if (draw)
                {
                    this.pdf.DrawString(sc.Name.ToUpper(), fontBold, Brushes.Black, this.rect, format);
                }

                format.Alignment = StringAlignment.Near;
                this.pointer += pLength;
                this.rect.Offset(0, pLength);
                if (draw)
                {
                    // Example with '.' as separator: quantity 1.5 and price 120 give three spaces,
                    // '         1.5x', a space, then '120.00'.
                    this.pdf.DrawString(
                     ("   " + this.ToTrimmedString(sc.Quantity.ToString("N3", this.formatProvider))) + " " + sc.Price.ToString("N2", this.formatProvider)
                        , fontRegular, Brushes.Black, this.rect, format);
                }

                // Drawn into the same rectangle as the quantity row, so the far-aligned amount
                // lands on that row's right edge.
                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                {
                    // The amount is computed here as Quantity × Price in N2 format and is followed
                    // by the tariff flag.
                    this.pdf.DrawString(
                           ((sc.Quantity * sc.Price).ToString("N2", this.formatProvider)) + " " + sc.TarrifFlag
                       , fontBold, Brushes.Black, this.rect, format);
                }

                // From the second item on, the extra 5 separates consecutive items.
                tonIndxNo = 5;
            }
            // Gap below the list; with no items this section only adds these 15.
            this.pointer += 15;
        }

        internal void GeneratePdfPayment_Total(PDFVReceiptPayment total, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 20f;
            Font fontRegular = new Font("Tahoma", fSize, FontStyle.Regular);
            Font fontBold = new Font("Tahoma", fSize, FontStyle.Bold);

            // A font size of 20 gives (int)15 + 9 = 24 for the single row.
            int pLength = (int)(fSize * 0.75) + 6 + 3;
            StringFormat format = new StringFormat();

            // Draw Total Name
            format.Alignment = StringAlignment.Near;
            this.pointer += pLength;
            this.rect.Offset(0, pLength);
            if (draw)
            {
                this.pdf.DrawString(
                    total.Name.ToUpper(), fontBold, Brushes.Black, this.rect, format);
            }

            // Draw Total Amount
            format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            if (draw)
            {
                // Amount is drawn as given, so it has to arrive already formatted. It shares the
                // name's row, aligned right.
                this.pdf.DrawString(
                    total.Amount
                   , fontRegular, Brushes.Black, this.rect, format);
            }

            // Only 10 follows the total before the payment rows begin.
            this.pointer += 10;
        }

        /// <summary>
        /// Genrate PdfPayment_V2
        /// </summary>
        public void GeneratePdfPayment_V2(IList<PDFVReceiptPayment> payments, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 14f;
            Font fontRegular = new Font(fontFamily, fSize, FontStyle.Regular);

            // 14 × 0.75 truncates to 10, so each payment row is 19 units.
            int pLength = (int)(fSize * 0.75) + 6 + 3;
            int h = pLength;
            StringFormat format = new StringFormat();

            // One row per payment, with the name on the left and the preformatted Amount on the
            // right; an empty list only adds the trailing 15.
            foreach (PDFVReceiptPayment sc in payments)
            {
                // Draw Payment Name
                format.Alignment = StringAlignment.Near;
                h += pLength;
                this.pointer += pLength;
                this.rect.Offset(0, pLength);
                if (draw)
                {
                    this.pdf.DrawString(sc.Name.ToUpper(), fontRegular, Brushes.Black, this.rect, format);
                }

                // Draw Payment Amount
                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                {
                    this.pdf.DrawString(sc.Amount, fontRegular, Brushes.Black, this.rect, format);
                }
            }
            this.pointer += 15;
        }

        /// <summary>
        /// Generate PdfGeneratePdf_VATS
        /// </summary>
        public void GeneratePdf_VATS(IList<PDFVReceiptVAT> vats, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 14f;
            Font fontRegular = new Font(fontFamily, fSize, FontStyle.Regular);

            // Same 19-unit row as the payments.
            int pLength = (int)(fSize * 0.75) + 6 + 3;
            int h = pLength;
            StringFormat format = new StringFormat();

            string captionStr;

            foreach (var sc in vats)
            {
                // Draw VATS Near
                format.Alignment = StringAlignment.Near;
                h += pLength;
                this.pointer += pLength;
                this.rect.Offset(0, pLength);

                captionStr = sc.DisplayNear;
                if (draw)
                {
                    // The near caption goes through DrawStringRtf, which takes no StringFormat, so
                    // only the far text uses format's alignment.
                    this.pdf.DrawStringRtf(captionStr, fontRegular, Brushes.Black, this.rect);
                }

                // Draw Far
                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                {
                    this.pdf.DrawString(sc.DisplayFar, fontRegular, Brushes.Black, this.rect, format);
                }
            }
            this.pointer += 15;
        }

        /// <summary>
        /// Generate PdfGeneratePdf_Footer
        /// </summary>
        public int GeneratePdfFooter(IList<string> footer, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 12f;
            Font fontRegular = new Font(fontFamily, fSize, FontStyle.Regular);

            // Starts at 18, and the step grows by 1 after every line.
            int pLength = (int)(fSize * 0.75) + 6 + 3;
            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Near;
            // Example with three lines: the rectangle moves 18, 19 and 20 while pointer gains 19,
            // 20 and 21, and 21 is returned. With no lines, 18 is returned and pointer is
            // unchanged.
            foreach (var line in footer)
            {
                this.rect.Offset(0, pLength);
                if (draw)
                {
                    this.pdf.DrawString(line, fontRegular, Brushes.Black, this.rect, format);
                }

                pLength++;
                this.pointer += pLength;
            }

            return pLength;
        }

        private void GeneratePdfHeaderSection(PDFVReceiptInfo receiptInfo, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 13f;
            Font fontRegular = new Font(fontFamily, fSize, FontStyle.Regular);

            // (int)9.75 + 2 = 11 for the one centred receipt-number row.
            int pLength = (int)(fSize * 0.75) + 2;
            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Center;
            this.pointer += pLength;
            this.rect.Offset(0, pLength);
            if (draw)
            {
                this.pdf.DrawString(receiptInfo.ReceiptNo, fontRegular, Brushes.Black, this.rect, format);
            }
        }

        private void GeneratePdfHeaderNOLogo(PDFVReceiptHeader header, bool draw)
        {
            // Works on a copy, so this.rect is not moved. The caption is drawn at the rectangle's
            // current top rather than at pointer.
            RectangleF rc = this.rect;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;

            float fSizeHeader = 25f;
            Font fontRegular = new Font(fontFamily, fSizeHeader, FontStyle.Bold);
            if (draw)
            {
                this.pdf.DrawString(header.HeadCaption, fontRegular, Brushes.Black, rc, format);
            }

            // FSIZE - Subheader
            float fSizeSubHeader = 11f;
            // (int)8.25 + 6 = 14 for the first sub-caption.
            int pLength = (int)(fSizeSubHeader * 0.75) + 6;

            // FONT Regular - Subheader
            fontRegular = new Font(fontFamily, fSizeSubHeader, FontStyle.Regular);
            // 30 units are reserved for the 25-point caption on both the copy and the cursor.
            rc.Offset(0, 30);
            this.pointer += 30;

            // HEAD SUB-Captions UI
            foreach (string item in header.HeadSubCaptions)
            {
                // The copy moves by the step before it grows, and pointer moves by the step after
                // it grows. With two sub-captions, rc moves 14 and 15 while pointer gains 15 and
                // 16.
                rc.Offset(0, pLength);
                if (draw)
                {
                    this.pdf.DrawString(item, fontRegular, Brushes.Black, rc, format);
                }
                pLength++;
                this.pointer += pLength;
            }
        }

        private void GeneratePdfHeaderSection(PDFVReceiptHeader header, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 12f;
            Font fontRegular = new Font(fontFamily, fSize, FontStyle.Regular);

            // 12 × 0.75 is exactly 9, so each centred line takes 15.
            int pLength = (int)(fSize * 0.75) + 6;
            int h = pLength;
            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Center;
            foreach (var line in header.HeaderSectionText)
            {
                h += pLength;
                this.pointer += pLength;
                this.rect.Offset(0, pLength);
                if (draw)
                {
                    this.pdf.DrawString(line, fontRegular, Brushes.Black, this.rect, format);
                }
            }
        }

        /// <summary>
        /// This methods is generating full detailed text
        /// </summary>
        private string ToTrimmedString(string value)
        {
            string tempStr = value;

            // Zeros are trimmed only when a separator is present, and trimming stops at the
            // separator. With '.' as separator, '10.000' becomes '10.' and then '10', keeping the
            // integer's own zero.
            if (tempStr.Contains(this.formatProvider.NumberDecimalSeparator))
            {
                tempStr = tempStr.TrimEnd('0');

                if (tempStr.EndsWith(this.formatProvider.NumberDecimalSeparator))
                {
                    tempStr = tempStr.TrimEnd(this.formatProvider.NumberDecimalSeparator.ToCharArray());
                }
            }

            string firstNum = string.Empty;
            string secondNum = string.Empty;
            // Split puts the whole part first, and group separators stay in it. ElementAt(1)
            // throws when nothing follows the separator, and the catch turns that into an empty
            // fraction.
            try { firstNum = tempStr.Split(this.formatProvider.NumberDecimalSeparator.ToCharArray()).ElementAt(0); }
            catch { firstNum = tempStr; }

            try { secondNum = this.formatProvider.NumberDecimalSeparator + tempStr.Split(this.formatProvider.NumberDecimalSeparator.ToCharArray()).ElementAt(1); }
            catch { secondNum = string.Empty; }

            // The whole part is right-aligned in 10 characters and 'x' is appended: '1.500' gives
            // '         1.5x' and '2.000' gives '         2x'.
            return string.Format("{0,10}", firstNum) + secondNum + "x";
        }

        /// <summary>
        /// Draw Line
        /// </summary>
        protected void Liner(bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);
            // The line sits 5 below the cursor and runs from x = 5 to the rectangle's width.
            // pointer is not advanced, so callers add the gap afterwards.
            this.rect.Offset(0, 5);

            if (draw)
            {
                this.pdf.DrawLine(Pens.Gray, 5, this.rect.Y, this.rect.Width, this.rect.Y);
            }
        }

        #endregion
    }
}
