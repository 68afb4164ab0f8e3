using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using VR_API.CLASS_OBJECT;

namespace VR_API.PDF
{
    /// <summary>
    /// PDF copy of a fiscal receipt from its journal: the journal text as the fiscal service gave
    /// it, its verification QR code and the card slips, on PDF_V3's page and with its saving.
    /// PDF_JOURNAL_RS_v3_Init must be called before either Generate method.
    /// </summary>
    public class PDF_JOURNAL_RS_v3 : PDF_V3
    {
        private readonly Font font = new Font("Consolas", 11f, FontStyle.Regular);
        // 11pt gives (int)8.25 + 6 = 14 points per line.
        private readonly int pLength = (int)(11f * 0.75) + 6;
        private const int QrSize = 150;
        private string journal;
        private Image qrCode;
        private IList<StringCollection> slips;

        /// <summary>
        /// The QR code is the base64 image the fiscal service returns; one that does not decode is
        /// left out.
        /// </summary>
        public void PDF_JOURNAL_RS_v3_Init(PDFVReceipt receipt, IVReceiptConfiguration vReceiptConfiguration, string journal, string qr, IList<StringCollection> slips)
        {
            this.receipt = receipt;
            this.vReceiptConfiguration = vReceiptConfiguration;
            this.journal = journal ?? string.Empty;
            this.slips = slips ?? new List<StringCollection>();
            try
            {
                this.qrCode = Image.FromStream(new MemoryStream(Convert.FromBase64String(qr)));
            }
            catch
            {
                this.qrCode = null;
            }

            // Measuring pass, then the page is sized to it as in PDF_V3.
            this.pointer = 5;
            int receiptLength = this.GeneratePdf(receipt, false);
            this.FormatPdfPaperSize(PaperKind.A4, 350, this.pointer + receiptLength, -5, -5);
        }

        /// <summary>
        /// Returns the PDF as base64 text, with the document information and security applied.
        /// </summary>
        public MemoryStreamError GeneratePdf2Base64()
        {
            if (this.receipt == null)
            {
                return new MemoryStreamError { Data = string.Empty, MessageError = "Podaci o računu nisu definisani (receipt object is null)" };
            }

            this.GeneratePdf(this.receipt, true);
            IPdfDocumentApplicator applicator = new PdfC1DocumentAppy(this.pdf, this.receipt.ReceiptInfo.ReceiptNo);
            applicator.ApplyInfo();
            applicator.ApplySecurity();
            return applicator.MemorySteamConverter();
        }

        protected override int GeneratePdf(PDFVReceipt receipt, bool draw)
        {
            this.DrawLines(this.journal.Replace("\r", string.Empty).Split('\n'), draw);

            if (this.qrCode != null)
            {
                this.pointer += 5;
                if (draw)
                {
                    this.pdf.DrawImage(this.qrCode, new RectangleF((this.rect.Width - QrSize) / 2 + 5, this.pointer, QrSize, QrSize));
                }
                this.pointer += QrSize;
            }

            foreach (StringCollection slip in this.slips)
            {
                this.pointer += 15;
                this.Liner(draw);
                this.DrawLines(slip.Cast<string>(), draw);
            }

            return this.pLength;
        }

        private void DrawLines(IEnumerable<string> lines, bool draw)
        {
            this.rect.Location = new PointF(5, this.pointer);
            StringFormat format = new StringFormat();

            foreach (string line in lines)
            {
                this.pointer += this.pLength;
                this.rect.Offset(0, this.pLength);
                if (draw)
                {
                    this.pdf.DrawString(line, this.font, Brushes.Black, this.rect, format);
                }
            }
        }
    }
}
