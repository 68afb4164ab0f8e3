/*
 * Lays out a receipt on one tall PDF page through a reusable instance. The constructor only
 * prepares fonts and a document; PDF_V4_Init must run before GenerateTestPdf. Init clears the
 * document and stores the receipt. It then measures every section with drawing off to move the
 * shared cursor, sizes the same document to 350 wide and cursor-plus-footer-step high, and resets
 * the cursor to 5. GenerateTestPdf draws the same section sequence and passes the document to a
 * saver from PdfSaveFactory. Fonts are created once and shared by all sections, while each
 * section's row height still comes from its own local size.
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
    public class PDF_V4
    {
        /// <summary>
        /// Created once in the constructor and reused; PDF_V4_Init clears it rather than replacing
        /// it.
        /// </summary>
        private C1PdfDocument pdf;
        private RectangleF rect;
        /// <summary>
        /// Shared vertical cursor: sections start from it and add their row heights, and after
        /// measuring it sets the page height.
        /// </summary>
        private int pointer;
        /// <summary>
        /// Stays null until PDF_V4_Init runs, which GenerateTestPdf checks.
        /// </summary>
        private PDFVReceipt receipt;
        private NumberFormatInfo formatProvider;
        private IVReceiptConfiguration vReceiptConfiguration;
        /// <summary>
        /// Size of font and fontBold, and also the basis of the item row height: (int)(13 × 0.75) +
        /// 9 = 18.
        /// </summary>
        private float fontSize = 13f;
        private Font font;
        private Font fontBold;
        /// <summary>
        /// 22-point bold, used for the head caption and for both parts of the total row.
        /// </summary>
        private Font fontBoldHeader;

        public PDF_V4()
        {
            string fontFamilyLocal = "Consolas";

            this.font = new Font(fontFamilyLocal, this.fontSize, FontStyle.Regular);
            this.fontBold = new Font(fontFamilyLocal, this.fontSize, FontStyle.Regular);
            this.fontBoldHeader = new Font(fontFamilyLocal, 22f, FontStyle.Bold);

            this.pdf = new C1PdfDocument();
            // pointer is still 0 here, so the height argument falls back to the document's current
            // page height; PDF_V4_Init sets the real height.
            this.FormatPdfPaperSize(PaperKind.A4, 350, this.pointer, -5, -5);
        }

        /// <summary>
        /// Metod is measures the length of the PDF receipt and draws Pdf 
        /// receipt based on parameters
        /// </summary>
        /// <returns>Returns VReceiptError structure</returns>
        public VReceiptError GenerateTestPdf()
        {
            // Returns a StructuralError result when PDF_V4_Init has not supplied a receipt yet.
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

            // Draws onto the page that PDF_V4_Init sized.
            this.GeneratePdf(receipt, true);

            // The saver comes from the configuration and receives the document, wrapped with the
            // receipt number, plus the receipt.
            ISavePdf save = PdfSaveFactory.Create(this.vReceiptConfiguration, new PdfC1DocumentAppy(this.pdf, this.receipt.ReceiptInfo.ReceiptNo), receipt);
            return save.Save();
        }

        private int MeasureTestPdf(PDFVReceipt receipt, bool draw)
        {
            return this.GeneratePdf(receipt, draw);
        }

        /// <summary>
        /// Shared by the measuring pass in PDF_V4_Init and the drawing pass in GenerateTestPdf, so
        /// both see the same offsets.
        /// </summary>
        private int GeneratePdf(PDFVReceipt receipt, bool draw)
        {
            this.GeneratePdfHeaderNOLogo(receipt.Header, draw);
            // The space between sections comes only from these explicit pointer steps.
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

            this.GeneratePdf_VATS(receipt.VATS, draw);
            this.pointer += 15;
            this.Liner(draw);

            this.GeneratePdfPayment_Total(receipt.Total, draw);

            this.GeneratePdfPayment_V2(receipt.Payments, draw);

            this.pointer += 5;
            this.Liner(draw);

            // The footer's last line step is returned and used by PDF_V4_Init as room below the
            // footer.
            int footerLength = this.GeneratePdfFooter(receipt.Footer, draw);

            return footerLength;
        }

        public void PDF_V4_Init(PDFVReceipt receipt, NumberFormatInfo formatProvider, IVReceiptConfiguration vReceiptConfiguration)
        {
            // Clearing first drops any content from an earlier receipt drawn on this instance.
            this.pdf.Clear();
            this.receipt = receipt;
            this.formatProvider = formatProvider;
            this.vReceiptConfiguration = vReceiptConfiguration;

            this.pointer = 5;

            // Measuring pass: nothing is drawn, but pointer ends below the footer.
            int receiptLength = this.MeasureTestPdf(receipt, false);

            // Reuses the same document and only changes its size. For example, a measured cursor
            // of 600 and a footer step of 21 give a 350 × 621 page, and the cursor goes back to 5.
            this.FormatPdfPaperSize(PaperKind.A4, 350, pointer + receiptLength, -5, -5);
        }

        /// <summary>
        /// Format the various paper sizes.  
        /// </summary>
        /// <param name="paperKind">Paper kind specified by the System.Drawing.Printing.PaperKind enumeration.</param>
        /// <param name="width"> specify width of the pdf document</param>
        private void FormatPdfPaperSize(PaperKind paperKind, float width, float heigth, int marginX, int marginY)
        {
            this.pdf.PaperKind = paperKind;
            // PageSize overrides the A4 dimensions; a width or height of 0 or less keeps the
            // document's current dimension.
            this.pdf.PageSize = new SizeF(width > 0 ? width : pdf.PageSize.Width, heigth > 0 ? heigth : pdf.PageSize.Height);

            // Port margins
            this.rect = this.pdf.PageRectangle;
            // -5, -5 moves each side of the rectangle in by 5.
            this.rect.Inflate(marginX, marginY);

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

            int iblock = (int)(this.fontSize * 0.75) + 6 + 3;

            StringFormat format = new StringFormat();

            int tonIndxNo = 0;

            // Two rows per item: the first item moves down 36 and each later item 41, because of
            // the extra 5 before its name.
            foreach (PDFVReceiptItem sc in receipts)
            {
                // Resets alignment on the far-aligned StringFormat left by the previous iteration.
                format.Alignment = StringAlignment.Near;
                this.pointer += iblock + tonIndxNo;
                this.rect.Offset(0, iblock + tonIndxNo);
                if (draw)
                {
                    this.pdf.DrawString(sc.Name.ToUpper(), this.fontBold, Brushes.Black, this.rect, format);
                }

                format.Alignment = StringAlignment.Near;
                this.pointer += iblock;
                this.rect.Offset(0, iblock);
                if (draw)
                {
                    // Example with '.' as separator: quantity 1.5 and price 120 give three spaces,
                    // '         1.5x', a space, then '120.00'.
                    this.pdf.DrawString(
                     ("   " + this.ToTrimmedString(sc.Quantity.ToString("N3", this.formatProvider))) + " " + sc.Price.ToString("N2", this.formatProvider)
                        , this.font, Brushes.Black, this.rect, format);
                }

                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                {
                    // Computed as Quantity × Price and drawn far-aligned in the quantity row's
                    // rectangle, followed by the tariff flag.
                    this.pdf.DrawString(((sc.Quantity * sc.Price).ToString("N2", this.formatProvider)) + " " + sc.TarrifFlag
                       , this.fontBold, Brushes.Black, this.rect, format);
                }

                tonIndxNo = 5;
            }
            this.pointer += 15;
        }

        internal void GeneratePdfPayment_Total(PDFVReceiptPayment total, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 20f;
            // The height uses 20, giving 24, although the text is drawn with the 22-point
            // fontBoldHeader.
            int iblock = (int)(fSize * 0.75) + 6 + 3;
            StringFormat format = new StringFormat();

            // Draw Total Name
            format.Alignment = StringAlignment.Near;
            this.pointer += iblock;
            this.rect.Offset(0, iblock);
            if (draw)
            {
                this.pdf.DrawString(total.Name.ToUpper(), 
                    this.fontBoldHeader
                    , Brushes.Black, this.rect, format);
            }

            // Draw Total Amount
            format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            if (draw)
            {
                // Amount is drawn as given, right-aligned on the name's row.
                this.pdf.DrawString(total.Amount
                   , this.fontBoldHeader, Brushes.Black, this.rect, format);
            }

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

            // (int)10.5 + 9 = 19 per payment row.
            int iblock = (int)(fSize * 0.75) + 6 + 3;

            int h = iblock;
            StringFormat format = new StringFormat();

            // One row per payment; an empty list only adds the trailing 15.
            foreach (PDFVReceiptPayment sc in payments)
            {
                // Draw Payment Name
                format.Alignment = StringAlignment.Near;
                h += iblock;
                this.pointer += iblock;
                this.rect.Offset(0, iblock);
                if (draw)
                {
                    this.pdf.DrawString(sc.Name.ToUpper(), this.font, Brushes.Black, this.rect, format);
                }

                // Draw Payment Amount
                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                {
                    this.pdf.DrawString(sc.Amount, this.font, Brushes.Black, this.rect, format);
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
            // Same 19-unit row as the payments.
            int iblock = (int)(fSize * 0.75) + 6 + 3;

            int h = iblock;
            StringFormat format = new StringFormat();

            string captionStr;

            foreach (var sc in vats)
            {
                // Draw VATS Near
                format.Alignment = StringAlignment.Near;
                h += iblock;
                this.pointer += iblock;
                this.rect.Offset(0, iblock);

                captionStr = sc.DisplayNear;
                if (draw)
                {
                    // The near caption goes through DrawStringRtf, which takes no StringFormat;
                    // only the far text uses format.
                    this.pdf.DrawStringRtf(captionStr, this.font, Brushes.Black, this.rect);
                }

                // Draw Far
                format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                if (draw)
                {
                    this.pdf.DrawString(sc.DisplayFar, this.font, Brushes.Black, this.rect, format);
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
            int iblock = (int)(fSize * 0.75) + 6 + 3;

            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Near;
            // The step grows by 1 after each line: with three lines the rectangle moves 18, 19 and
            // 20, pointer gains 19, 20 and 21, and 21 is returned.
            foreach (var line in footer)
            {
                this.rect.Offset(0, iblock);
                if (draw)
                {
                    this.pdf.DrawString(line, this.font, Brushes.Black, this.rect, format);
                }

                iblock++;
                this.pointer += iblock;
            }

            return iblock;
        }

        /// <summary>
        /// Gewnerate seciton PdfHeaderSection with Format = Center
        /// </summary>
        private void GeneratePdfHeaderSection(PDFVReceiptInfo receiptInfo, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 13f;
            // (int)9.75 + 2 = 11 for the centred receipt-number row.
            int iblock = (int)(fSize * 0.75) + 2;

            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Center;
            this.pointer += iblock;
            this.rect.Offset(0, iblock);
            if (draw)
            {
                this.pdf.DrawString(receiptInfo.ReceiptNo, this.font, Brushes.Black, this.rect, format);
            }
        }

        private void GeneratePdfHeaderNOLogo(PDFVReceiptHeader header, bool draw)
        {
            // Draws on a copy, so this.rect stays in place and the caption sits at the rectangle's
            // top.
            RectangleF rc = this.rect;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;

            float fSizeHeader = 25f;

            if (draw)
            {
                this.pdf.DrawString(header.HeadCaption, this.fontBoldHeader, Brushes.Black, rc, format);
            }

            // FSIZE - Subheader
            float fSizeSubHeader = 11f;
            // (int)8.25 + 6 = 14. The copy moves by the step before it grows and pointer by the
            // step after it grows.
            int pLength = (int)(fSizeSubHeader * 0.75) + 6;

            rc.Offset(0, 30);
            this.pointer += 30;

            // HEAD SUB-Captions UI
            foreach (string item in header.HeadSubCaptions)
            {
                rc.Offset(0, pLength);
                if (draw)
                {
                    this.pdf.DrawString(item, this.font, Brushes.Black, rc, format);
                }
                pLength++;
                this.pointer += pLength;
            }
        }

        /// <summary>
        /// Gewnerate seciton PdfHeaderSection with Format = Center
        /// </summary>
        private void GeneratePdfHeaderSection(PDFVReceiptHeader header, bool draw)
        {
            // Reset PAGE
            this.rect.Location = new PointF(5, this.pointer);

            float fSize = 12f;

            // 15 per centred header line.
            int iblock = (int)(fSize * 0.75) + 6;
            int b = iblock;

            StringFormat format = new StringFormat();

            format.Alignment = StringAlignment.Center;
            foreach (var line in header.HeaderSectionText)
            {
                b += iblock;
                this.pointer += iblock;
                this.rect.Offset(0, iblock);
                if (draw)
                {
                    this.pdf.DrawString(line, this.font, Brushes.Black, this.rect, format);
                }
            }
        }

        /// <summary>
        /// This methods is generating full detailed text
        /// </summary>
        private string ToTrimmedString(string value)
        {
            string tempStr = value;

            // Zeros are trimmed only when a separator is present, so '10.000' becomes '10' and not
            // '1'.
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
            // A missing fraction makes ElementAt(1) throw, and the catch turns that into an empty
            // fraction.
            try { firstNum = tempStr.Split(this.formatProvider.NumberDecimalSeparator.ToCharArray()).ElementAt(0); }
            catch { firstNum = tempStr; }

            try { secondNum = this.formatProvider.NumberDecimalSeparator + tempStr.Split(this.formatProvider.NumberDecimalSeparator.ToCharArray()).ElementAt(1); }
            catch { secondNum = string.Empty; }

            // The whole part is right-aligned in 10 characters and 'x' is appended, e.g. '
            // 1.5x'.
            return string.Format("{0,10}", firstNum) + secondNum + "x";
        }

        /// <summary>
        /// Draw Line
        /// </summary>
        private void Liner(bool draw)
        {
        }

        #endregion
    }
}
