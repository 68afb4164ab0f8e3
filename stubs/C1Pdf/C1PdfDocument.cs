// Stand-in for ComponentOne's C1.C1Pdf.C1PdfDocument, not part of the product: only the members that
// 035 VR_API calls. Drawing calls are kept in order and played onto one PDFsharp page, sized by PageSize
// (points), each time the document is saved, so a page size set after the drawing still holds.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace C1.C1Pdf
{
    public class C1PdfDocument
    {
        private readonly List<Action<XGraphics>> drawing = new List<Action<XGraphics>>();
        private PaperKind paperKind = PaperKind.A4;

        static C1PdfDocument()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        public C1PdfDocument()
        {
            PageSize = new SizeF(595, 842);
            DocumentInfo = new DocumentInfo();
            Security = new Security();
        }

        public DocumentInfo DocumentInfo { get; private set; }
        public Security Security { get; private set; }
        public SizeF PageSize { get; set; }

        /// <summary>
        /// A4 and Letter set the page size; other kinds keep the size as it is.
        /// </summary>
        public PaperKind PaperKind
        {
            get { return paperKind; }
            set
            {
                paperKind = value;
                if (value == PaperKind.A4)
                    PageSize = new SizeF(595, 842);
                else if (value == PaperKind.Letter)
                    PageSize = new SizeF(612, 792);
            }
        }

        public RectangleF PageRectangle
        {
            get { return new RectangleF(PointF.Empty, PageSize); }
        }

        public void Clear()
        {
            drawing.Clear();
        }

        public void DrawString(string text, Font font, Brush brush, RectangleF rc, StringFormat format)
        {
            XStringFormat xFormat = format.Alignment == StringAlignment.Center ? XStringFormats.TopCenter
                : format.Alignment == StringAlignment.Far ? XStringFormats.TopRight : XStringFormats.TopLeft;
            drawing.Add(g => g.DrawString(text ?? string.Empty, ToXFont(font), ToXBrush(brush), new XRect(rc.X, rc.Y, rc.Width, rc.Height), xFormat));
        }

        /// <summary>
        /// The callers pass plain text, which is drawn as it is, left-aligned.
        /// </summary>
        public void DrawStringRtf(string text, Font font, Brush brush, RectangleF rc)
        {
            DrawString(text, font, brush, rc, new StringFormat());
        }

        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            XPen xPen = new XPen(XColor.FromArgb(pen.Color.ToArgb()), pen.Width);
            drawing.Add(g => g.DrawLine(xPen, x1, y1, x2, y2));
        }

        public void DrawImage(Image image, RectangleF rc)
        {
            MemoryStream png = new MemoryStream();
            image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            drawing.Add(g =>
            {
                png.Position = 0;
                using (XImage xImage = XImage.FromStream(png))
                    g.DrawImage(xImage, new XRect(rc.X, rc.Y, rc.Width, rc.Height));
            });
        }

        public void Save(string fileName)
        {
            using (PdfDocument document = Render())
                document.Save(fileName);
        }

        public void Save(Stream stream)
        {
            using (PdfDocument document = Render())
                document.Save(stream, false);
        }

        private PdfDocument Render()
        {
            PdfDocument document = new PdfDocument();
            document.Info.Title = DocumentInfo.Title ?? string.Empty;
            document.Info.Author = DocumentInfo.Author ?? string.Empty;
            document.Info.Creator = DocumentInfo.Creator ?? string.Empty;
            Security.ApplyTo(document);

            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(PageSize.Width);
            page.Height = XUnit.FromPoint(PageSize.Height);
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            {
                foreach (Action<XGraphics> draw in drawing)
                    draw(graphics);
            }
            return document;
        }

        private static XFont ToXFont(Font font)
        {
            return new XFont(font.OriginalFontName ?? font.Name, font.SizeInPoints, font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
        }

        private static XBrush ToXBrush(Brush brush)
        {
            SolidBrush solid = brush as SolidBrush;
            return new XSolidBrush(XColor.FromArgb(solid != null ? solid.Color.ToArgb() : Color.Black.ToArgb()));
        }
    }

    /// <summary>
    /// Producer is kept but not written: PDFsharp writes its own name there.
    /// </summary>
    public class DocumentInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Producer { get; set; }
    }

    /// <summary>
    /// Permissions of the saved file; a denied one is written with an owner password made for that save,
    /// so readers open the file without a password but are held to the permissions.
    /// </summary>
    public class Security
    {
        public bool AllowEditAnnotations { get; set; } = true;
        public bool AllowEditContent { get; set; } = true;
        public bool AllowPrint { get; set; } = true;

        internal void ApplyTo(PdfDocument document)
        {
            if (AllowEditAnnotations && AllowEditContent && AllowPrint)
                return;
            document.SecuritySettings.OwnerPassword = Guid.NewGuid().ToString("N");
            document.SecuritySettings.PermitAnnotations = AllowEditAnnotations;
            document.SecuritySettings.PermitModifyDocument = AllowEditContent;
            document.SecuritySettings.PermitPrint = AllowPrint;
        }
    }
}
